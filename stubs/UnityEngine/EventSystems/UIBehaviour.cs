// Stand-in for the Unity engine: UnityEngine.EventSystems.UIBehaviour, EventSystem (selection, raycasts over the
// active graphics) and EventTrigger (its entries are kept; no drag is ever made here, so none is called).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        protected virtual void OnTransformParentChanged()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        static EventSystem()
        {
            Engine.Resetting += s_Systems.Clear;
        }

        public static EventSystem current => s_Systems.Count > 0 ? s_Systems[0] : null;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool alreadySelecting => m_SelectionGuard;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (ReferenceEquals(selected, m_CurrentSelected))
                {
                    return;
                }
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        /// <summary>The active raycast-target Graphics whose rect holds the screen point, the topmost (drawn last)
        /// first; a rect under a canvas is seen through the main camera that draws the canvas. Off the screen nothing is hit.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Unlike Unity, which asks each active raycaster and sorts hits by sorting layer,
            // order and depth, this stub walks the hierarchy of every root for Graphics alone, so
            // masks, CanvasGroups and physics colliders play no part.
            raycastResults.Clear();
            var hits = new List<RaycastResult>();
            var point = eventData.position;
            if (point.x < 0f || point.y < 0f || point.x > Screen.width || point.y > Screen.height)
            {
                return;
            }
            foreach (var go in Engine.AllGameObjects())
            {
                if ((object)go.transform.parent == null)
                {
                    Collect(go.transform, eventData.position, hits, go.GetComponent<Canvas>() != null ? Camera.main : null);
                }
            }
            for (var i = hits.Count - 1; i >= 0; i--)
            {
                raycastResults.Add(hits[i]);
            }
        }

        private static void Collect(Transform t, Vector2 point, List<RaycastResult> hits, Camera camera)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy)
            {
                return;
            }
            var graphic = go.GetComponent<Graphic>();
            if ((object)graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget && t is RectTransform rt)
            {
                var corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                for (var i = 0; i < 4 && camera != null; i++)
                {
                    corners[i] = camera.WorldToScreenPoint(corners[i]);
                }
                // This stub tests the point against corners 0 and 2 as an axis-aligned box, so a
                // rotated rect is matched by that box, whereas Unity tests the point within the
                // rect's own plane.
                if (point.x >= corners[0].x && point.x <= corners[2].x && point.y >= corners[0].y && point.y <= corners[2].y)
                {
                    hits.Add(new RaycastResult { gameObject = go });
                }
            }
            foreach (Transform child in t)
            {
                Collect(child, point, hits, camera);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Systems.Contains(this))
            {
                s_Systems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }
    }

    public enum EventTriggerType
    {
        Drag = 5,
        BeginDrag = 13,
        EndDrag = 14,
    }

    /// <summary>
    /// Unity's EventTrigger implements the event handler interfaces and invokes each entry whose
    /// eventID matches; this stub implements none of them, so ExecuteEvents never finds it as a
    /// handler.
    /// </summary>
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers => m_Delegates;
    }
}
