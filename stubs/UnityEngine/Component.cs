// Stand-in for the Unity engine: UnityEngine.Component and UnityEngine.Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;

        public Transform transform => (object)m_GameObject == null ? null : m_GameObject.m_Transform;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);

        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) =>
            m_GameObject.GetComponentsInChildren(includeInactive, results);

        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        /// <summary>What Engine.Dump shows for this component, or null.</summary>
        internal virtual string DumpInfo() => null;
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                // A destroyed behaviour only has its flag stored here, with no callbacks; in
                // Unity, setting enabled on a destroyed object throws.
                if (this is MonoBehaviour mb && (object)m_GameObject != null && !m_Destroyed)
                {
                    Engine.UpdateBehaviourState(mb);
                }
            }
        }

        public bool isActiveAndEnabled => !m_Destroyed && m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy;
    }
}
