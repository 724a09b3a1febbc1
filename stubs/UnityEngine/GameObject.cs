// Stand-in for the Unity engine: UnityEngine.GameObject (components, activation, finding by name).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        // Part of an asset (a prefab read or built by Resources/AssetBundle): not in the scene, gets no messages.
        internal bool m_IsAsset;
        internal long m_CreationOrder;
        internal Transform m_Transform;
        // Kept by DontDestroyOnLoad (on the root object): a scene change leaves it.
        internal bool m_DontDestroyOnLoad;

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var rect = false;
            foreach (var t in components)
            {
                rect |= typeof(RectTransform).IsAssignableFrom(t);
            }
            Engine.RegisterGameObject(this, rect);
            foreach (var t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        public GameObject gameObject => this;

        public Transform transform => m_Transform;

        /// <summary>
        /// Any string can be set here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// A plain string comparison, so an undefined tag just gives false; Unity logs an error for
        /// a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset || !m_ActiveSelf)
                {
                    return false;
                }
                var parent = m_Transform.m_Parent;
                return (object)parent == null || parent.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Engine.UpdateActiveState(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType, true);

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
            {
                if (!c.m_Destroyed && c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
            {
                if (!c.m_Destroyed && c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(m_Transform, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var c in GetComponentsInChildren<Component>(includeInactive))
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(m_Transform, includeInactive, list, false);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(m_Transform, includeInactive, results, false);
        }

        private static bool CollectInChildren<T>(Transform t, bool includeInactive, List<T> list, bool firstOnly)
        {
            var go = t.m_GameObject;
            if (!includeInactive && !go.activeInHierarchy && !(go.m_IsAsset && go.m_ActiveSelf))
            {
                return false;
            }
            foreach (var c in go.m_Components)
            {
                if (!c.m_Destroyed && c is T x)
                {
                    list.Add(x);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (var child in t.m_Children.ToArray())
            {
                if (CollectInChildren(child, includeInactive, list, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!go.activeInHierarchy && !go.m_IsAsset)
                {
                    continue;
                }
                var c = go.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        // ---- finding ----

        public static GameObject Find(string name) => Engine.FindActive(name);
    }
}
