// Stand-in for the Unity engine: Canvas, CanvasGroup, CanvasRenderer, RenderMode. A screen-space root canvas covers
// the screen (divided by its scale factor); a CanvasGroup keeps its alpha.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace,
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public float scaleFactor { get; set; } = 1f;

        /// <summary>The size of a root RectTransform that a screen-space canvas drives, or null.</summary>
        internal static Vector2? RootCanvasSize(RectTransform rt)
        {
            var go = rt.m_GameObject;
            if ((object)go == null)
            {
                return null;
            }
            var canvas = go.GetComponent<Canvas>();
            if ((object)canvas == null || canvas.renderMode == RenderMode.WorldSpace)
            {
                return null;
            }
            var scale = canvas.scaleFactor;
            if (scale <= 0f)
            {
                scale = 1f;
            }
            return new Vector2(Screen.width / scale, Screen.height / scale);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public Color GetColor() => m_Color;

        public void SetColor(Color color) => m_Color = color;

        public float GetAlpha() => m_Color.a;
    }
}
