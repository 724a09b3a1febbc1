// Stand-in for the Unity engine: Canvas, CanvasGroup, CanvasRenderer, RenderMode. A screen-space root canvas covers
// the screen (divided by its CanvasScaler's scale); CanvasGroups gate taps (blocksRaycasts) and interactability.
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
        public static event Action willRenderCanvases;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; (object)t != null; t = t.parent)
                {
                    var c = t.gameObject.GetComponent<Canvas>();
                    if ((object)c != null && c.enabled)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; (object)t != null; t = t.parent)
                {
                    var c = t.gameObject.GetComponent<Canvas>();
                    if ((object)c != null)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }

        public float scaleFactor
        {
            get
            {
                var scaler = GetComponent<CanvasScaler>();
                return (object)scaler == null ? m_ScaleFactor : scaler.ComputeScaleFactor();
            }
            set => m_ScaleFactor = value;
        }

        private float m_ScaleFactor = 1f;

        public float referencePixelsPerUnit { get; set; } = 100f;

        public bool pixelPerfect { get; set; }

        public bool overrideSorting { get; set; }

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public int sortingLayerID { get; set; }

        public Camera worldCamera { get; set; }

        public float planeDistance { get; set; } = 100f;

        public static void ForceUpdateCanvases() => willRenderCanvases?.Invoke();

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
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set => m_BlocksRaycasts = value;
        }

        public bool ignoreParentGroups
        {
            get => m_IgnoreParentGroups;
            set => m_IgnoreParentGroups = value;
        }

        private static IEnumerable<CanvasGroup> GroupsAbove(GameObject go)
        {
            for (var t = go.transform; (object)t != null; t = t.parent)
            {
                var stop = false;
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (g.isActiveAndEnabled)
                    {
                        yield return g;
                        stop |= g.m_IgnoreParentGroups;
                    }
                }
                if (stop)
                {
                    yield break;
                }
            }
        }

        /// <summary>False when an enabled CanvasGroup on the object or above it does not block raycasts (taps pass through).</summary>
        internal static bool RaycastsAllowed(GameObject go)
        {
            foreach (var g in GroupsAbove(go))
            {
                if (!g.m_BlocksRaycasts)
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool InteractableAllowed(GameObject go)
        {
            foreach (var g in GroupsAbove(go))
            {
                if (!g.m_Interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;
        [NonSerialized] private Mesh m_Mesh;
        [NonSerialized] private Material m_Material;

        public bool cull { get; set; }

        public bool hasMoved => false;

        public int materialCount { get; set; }

        public int absoluteDepth => 0;

        public Color GetColor() => m_Color;

        public void SetColor(Color color) => m_Color = color;

        public float GetAlpha() => m_Color.a;

        public void SetAlpha(float alpha) => m_Color.a = alpha;

        public float GetInheritedAlpha()
        {
            var a = m_Color.a;
            for (var t = transform; (object)t != null; t = t.parent)
            {
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    a *= g.alpha;
                }
            }
            return a;
        }

        public void SetMesh(Mesh mesh) => m_Mesh = mesh;

        /// <summary>The mesh last given to SetMesh (the Graphic's geometry after its modifiers).</summary>
        internal Mesh mesh => m_Mesh;

        public void SetMaterial(Material material, int index) => m_Material = material;

        public void SetMaterial(Material material, Texture texture) => m_Material = material;

        public Material GetMaterial() => m_Material;

        public void SetTexture(Texture texture)
        {
        }

        public void Clear() => m_Mesh = null;
    }
}
