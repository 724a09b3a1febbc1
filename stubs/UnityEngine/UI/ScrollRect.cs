// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect. The normalized positions are read from and written to
// the content's placement inside the viewport as the engine computes them; a velocity decays with inertia in
// LateUpdate (no drag is ever made here); onValueChanged fires when the content moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
        }

        public enum ScrollbarVisibility
        {
            Permanent,
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] [BuildChild] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] [BuildChild] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] [BuildChild] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollbarVisibility m_HorizontalScrollbarVisibility;
        [SerializeField] private ScrollbarVisibility m_VerticalScrollbarVisibility;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private Vector2 m_PrevPosition;
        [NonSerialized] private bool m_HasPrev;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public bool horizontal
        {
            get => m_Horizontal;
            set => m_Horizontal = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        public MovementType movementType => m_MovementType;

        public bool inertia => m_Inertia;

        public float decelerationRate => m_DecelerationRate;

        /// <summary>No scroll wheel turns here, so the sensitivity is kept and never used.</summary>
        public float scrollSensitivity { get; set; } = 1f;

        public RectTransform viewport => m_Viewport;

        public Scrollbar horizontalScrollbar => m_HorizontalScrollbar;

        /// <summary>
        /// Scrollbars are only held here: scrolling never moves them and they never scroll the
        /// content, unlike Unity, which links them both ways.
        /// </summary>
        public Scrollbar verticalScrollbar => m_VerticalScrollbar;

        public ScrollbarVisibility horizontalScrollbarVisibility => m_HorizontalScrollbarVisibility;

        public ScrollbarVisibility verticalScrollbarVisibility => m_VerticalScrollbarVisibility;

        public ScrollRectEvent onValueChanged => m_OnValueChanged;

        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = value;
        }

        private RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        private Bounds ViewBounds()
        {
            var r = viewRect.rect;
            return new Bounds(r.center, r.size);
        }

        private Bounds ContentBounds()
        {
            if (m_Content == null)
            {
                return new Bounds();
            }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var toLocal = viewRect.worldToLocalMatrix;
            var b = new Bounds(toLocal.MultiplyPoint3x4(corners[0]), Vector3.zero);
            for (var i = 1; i < 4; i++)
            {
                b.Encapsulate(toLocal.MultiplyPoint3x4(corners[i]));
            }
            return b;
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            var view = ViewBounds();
            var content = ContentBounds();
            if (content.size[axis] <= view.size[axis] || Mathf.Approximately(content.size[axis], view.size[axis]))
            {
                return view.min[axis] > content.min[axis] ? 1f : 0f;
            }
            return (view.min[axis] - content.min[axis]) / (content.size[axis] - view.size[axis]);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            var view = ViewBounds();
            var content = ContentBounds();
            // Content smaller than the view gives a negative hidden length here, so the value
            // still shifts the content by value times that length. Unity first pads the content
            // bounds up to the view's size, so there the hidden length is 0 and the value no
            // longer matters.
            var hiddenLength = content.size[axis] - view.size[axis];
            var contentBoundsMinPosition = view.min[axis] - value * hiddenLength;
            var newAnchoredPosition = m_Content.anchoredPosition[axis] + contentBoundsMinPosition - content.min[axis];
            var anchored = m_Content.anchoredPosition;
            if (Mathf.Abs(anchored[axis] - newAnchoredPosition) > 0.01f)
            {
                anchored[axis] = newAnchoredPosition;
                m_Content.anchoredPosition = anchored;
                m_Velocity[axis] = 0f;
            }
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            var dt = Time.unscaledDeltaTime;
            if (m_Velocity != Vector2.zero)
            {
                var position = m_Content.anchoredPosition;
                for (var axis = 0; axis < 2; axis++)
                {
                    // Only inertia moves the content here, whatever the movement type. Unity's
                    // Elastic mode instead springs content that overshoots back toward the view's
                    // edges.
                    if (m_Inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1f)
                        {
                            m_Velocity[axis] = 0f;
                        }
                        position[axis] += m_Velocity[axis] * dt;
                    }
                    else
                    {
                        m_Velocity[axis] = 0f;
                    }
                }
                if (!m_Horizontal)
                {
                    position.x = m_Content.anchoredPosition.x;
                }
                if (!m_Vertical)
                {
                    position.y = m_Content.anchoredPosition.y;
                }
                m_Content.anchoredPosition = position;
            }
            var now = m_Content.anchoredPosition;
            // Only a move of the content's anchored position fires the event here. Unity also
            // fires it when the view's or content's bounds change, as when the content is resized.
            if (m_HasPrev && now != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
            }
            m_PrevPosition = now;
            m_HasPrev = true;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        protected override void OnDisable()
        {
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }
    }
}
