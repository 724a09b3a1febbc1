// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect. The normalized positions are read from and written to
// the content's placement inside the viewport as the engine computes them; a velocity left after a drag decays with
// inertia in LateUpdate; onValueChanged fires when the content moved.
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
            Clamped,
        }

        public enum ScrollbarVisibility
        {
            Permanent,
            AutoHide,
            AutoHideAndExpandViewport,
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
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] [BuildChild] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] [BuildChild] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollbarVisibility m_HorizontalScrollbarVisibility;
        [SerializeField] private ScrollbarVisibility m_VerticalScrollbarVisibility;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private bool m_Dragging;
        [NonSerialized] private Vector2 m_PrevPosition;
        [NonSerialized] private bool m_HasPrev;

        protected ScrollRect()
        {
        }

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

        public MovementType movementType
        {
            get => m_MovementType;
            set => m_MovementType = value;
        }

        public bool inertia
        {
            get => m_Inertia;
            set => m_Inertia = value;
        }

        public float decelerationRate
        {
            get => m_DecelerationRate;
            set => m_DecelerationRate = value;
        }

        public float scrollSensitivity
        {
            get => m_ScrollSensitivity;
            set => m_ScrollSensitivity = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set => m_HorizontalScrollbar = value;
        }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set => m_VerticalScrollbar = value;
        }

        public ScrollbarVisibility horizontalScrollbarVisibility
        {
            get => m_HorizontalScrollbarVisibility;
            set => m_HorizontalScrollbarVisibility = value;
        }

        public ScrollbarVisibility verticalScrollbarVisibility
        {
            get => m_VerticalScrollbarVisibility;
            set => m_VerticalScrollbarVisibility = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = value;
        }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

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

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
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

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            var view = ViewBounds();
            var content = ContentBounds();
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
            if (!m_Dragging && m_Velocity != Vector2.zero)
            {
                var position = m_Content.anchoredPosition;
                for (var axis = 0; axis < 2; axis++)
                {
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
                if (m_MovementType == MovementType.Clamped)
                {
                    normalizedPosition = new Vector2(Mathf.Clamp01(horizontalNormalizedPosition), Mathf.Clamp01(verticalNormalizedPosition));
                }
            }
            var now = m_Content.anchoredPosition;
            if (m_HasPrev && now != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
            }
            m_PrevPosition = now;
            m_HasPrev = true;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive())
            {
                m_Dragging = true;
            }
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }
    }
}
