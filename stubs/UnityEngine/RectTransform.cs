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

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => Change(() => m_AnchorMin = value);
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => Change(() => m_AnchorMax = value);
        }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set => m_AnchoredPosition = value;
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
            return new Vector2(
                pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
                pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        private Vector2 AnchorReference()
        {
            var parentRect = ParentRect();
            if (parentRect == null)
            {
                return Vector2.zero;
            }
            var pr = parentRect.Value;
            return new Vector2(
                pr.x + pr.width * Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                pr.y + pr.height * Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
        }

        internal override Vector3 GetLocalPosition()
        {
            if ((object)m_Parent == null && Canvas.RootCanvasSize(this) != null)
            {
                // A screen-space root canvas covers the screen, its lower left corner at the origin: world units are
                // screen pixels.
                return new Vector3(Screen.width * m_Pivot.x, Screen.height * m_Pivot.y, m_LocalPosition.z);
            }
            var reference = AnchorReference();
            return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
        }

        /// <summary>A screen-space root canvas is scaled by its scale factor.</summary>
        internal override Vector3 GetLocalScale()
        {
            if ((object)m_Parent == null && Canvas.RootCanvasSize(this) != null)
            {
                var s = m_GameObject.GetComponent<Canvas>().scaleFactor;
                return new Vector3(s, s, s);
            }
            return m_LocalScale;
        }

        internal override void SetLocalPosition(Vector3 value)
        {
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
