// Stand-in for the Unity engine: UnityEngine.RectTransform (anchored layout inside the parent's rect).
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition;
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// A drawn part that the prefab builder laid out: its anchors are its own band of the parent's rect, top to
        /// bottom, among its banded siblings that are shown, until the code places it.
        /// </summary>
        internal bool m_Band;

        public Vector2 anchorMin
        {
            get => AnchorMin;
            set => Change(() => m_AnchorMin = value);
        }

        public Vector2 anchorMax
        {
            get => AnchorMax;
            set => Change(() => m_AnchorMax = value);
        }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set
            {
                Unband();
                m_AnchoredPosition = value;
            }
        }

        private Vector2 AnchorMin => Band(out var k, out var n) ? new Vector2(0f, 1f - (k + 1f) / n) : m_AnchorMin;

        private Vector2 AnchorMax => Band(out var k, out var n) ? new Vector2(1f, 1f - (float)k / n) : m_AnchorMax;

        private bool Band(out int k, out int n)
        {
            k = n = 0;
            if (!m_Band || (object)m_Parent == null)
            {
                return false;
            }
            foreach (var sibling in m_Parent.m_Children)
            {
                if (sibling == this)
                {
                    k = n;
                }
                if (sibling == this || sibling is RectTransform r && r.m_Band && r.m_GameObject.m_ActiveSelf)
                {
                    n++;
                }
            }
            return true;
        }

        private void Unband()
        {
            if (m_Band)
            {
                m_AnchorMin = AnchorMin;
                m_AnchorMax = AnchorMax;
                m_Band = false;
            }
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => Change(() => m_SizeDelta = value);
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => Change(() => m_Pivot = value);
        }

        public Vector2 offsetMin => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);

        /// <summary>The rect in local space: size from the anchors within the parent's rect plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                var size = GetSize();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Rect? ParentRect()
        {
            return m_Parent is RectTransform p ? p.rect : (Rect?)null;
        }

        private Vector2 GetSize()
        {
            var parentRect = ParentRect();
            if (parentRect == null)
            {
                var screen = Canvas.RootCanvasSize(this);
                if (screen.HasValue)
                {
                    return screen.Value;
                }
                return m_SizeDelta;
            }
            var pr = parentRect.Value;
            var min = AnchorMin;
            var max = AnchorMax;
            return new Vector2(pr.width * (max.x - min.x) + m_SizeDelta.x, pr.height * (max.y - min.y) + m_SizeDelta.y);
        }

        private Vector2 AnchorReference()
        {
            var parentRect = ParentRect();
            if (parentRect == null)
            {
                return Vector2.zero;
            }
            var pr = parentRect.Value;
            var min = AnchorMin;
            var max = AnchorMax;
            return new Vector2(
                pr.x + pr.width * Mathf.LerpUnclamped(min.x, max.x, m_Pivot.x),
                pr.y + pr.height * Mathf.LerpUnclamped(min.y, max.y, m_Pivot.y));
        }

        internal override Vector3 GetLocalPosition()
        {
            if ((object)m_Parent == null && Canvas.RootCanvasSize(this) != null)
            {
                // A root canvas drawn by the main camera fills the camera's view: its centre on the camera. Without a
                // camera it covers the screen, its lower left corner at the origin: world units are screen pixels.
                var camera = Camera.main;
                if (camera != null)
                {
                    var at = camera.transform.position;
                    var unit = camera.UnitsPerPixel;
                    return new Vector3(at.x + Screen.width * (m_Pivot.x - 0.5f) * unit, at.y + Screen.height * (m_Pivot.y - 0.5f) * unit, m_LocalPosition.z);
                }
                return new Vector3(Screen.width * m_Pivot.x, Screen.height * m_Pivot.y, m_LocalPosition.z);
            }
            var reference = AnchorReference();
            return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
        }

        /// <summary>A root canvas is scaled by its scale factor, and by the world units of a pixel of the camera drawing it.</summary>
        internal override Vector3 GetLocalScale()
        {
            if ((object)m_Parent == null && Canvas.RootCanvasSize(this) != null)
            {
                var camera = Camera.main;
                var s = m_GameObject.GetComponent<Canvas>().scaleFactor * (camera != null ? camera.UnitsPerPixel : 1f);
                return new Vector3(s, s, s);
            }
            return m_LocalScale;
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Unband();
            var reference = AnchorReference();
            m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            m_LocalPosition.z = value.z;
        }

        /// <summary>The corners of the rect in world space: bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            var m = localToWorldMatrix;
            fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
        }

        private void Change(Action change)
        {
            Unband();
            var before = rect;
            change();
            if (before != rect)
            {
                Engine.OnRectTransformDimensionsChange(this);
            }
        }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        AnchoredPosition = 6,
        Anchors = 3840,
        SizeDelta = 12288,
    }

    /// <summary>The editor's lock on the properties a layout component drives: there is no editor here, so nothing to do.</summary>
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }
}
