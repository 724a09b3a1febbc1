// Stand-in for the Unity engine: Canvas, CanvasGroup, CanvasRenderer. A root canvas (screen space, the only kind
// the scene has) covers the screen (divided by its scale factor), drawn by the main camera where there is one (placed
// on it and scaled to its view, following it); a CanvasGroup keeps its alpha.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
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
            if ((object)canvas == null)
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
