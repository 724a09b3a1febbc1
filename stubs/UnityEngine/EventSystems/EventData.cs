// Stand-in for the Unity engine: UnityEngine.EventSystems event data (BaseEventData, PointerEventData) and
// RaycastResult.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public GameObject rawPointerPress { get; set; }

        public GameObject pointerPress { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }

        public RaycastResult pointerPressRaycast { get; set; }

        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }

        public int clickCount { get; set; }

        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public GameObject gameObject
        {
            get => m_GameObject;
            set => m_GameObject = value;
        }
        public float index;
        public int depth;
        public Vector2 screenPosition;

        public override string ToString() => "Name: " + ((object)m_GameObject == null ? "" : m_GameObject.name);
    }
}
