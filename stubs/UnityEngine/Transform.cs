// Stand-in for the Unity engine: UnityEngine.Transform (hierarchy, local and world placement).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected Transform()
        {
        }

        // ---- local placement ----

        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set => SetLocalPosition(value);
        }

        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;

        internal virtual void SetLocalPosition(Vector3 value) => m_LocalPosition = value;

        internal virtual Vector3 GetLocalScale() => m_LocalScale;

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => GetLocalScale();
            set => m_LocalScale = value;
        }

        // ---- world placement ----

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(GetLocalPosition(), m_LocalRotation, GetLocalScale());
                return (object)m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => (object)m_Parent == null ? GetLocalPosition() : m_Parent.localToWorldMatrix.MultiplyPoint3x4(GetLocalPosition());
            set => localPosition = (object)m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        /// <summary>
        /// Multiplies the scales axis by axis and ignores rotation. Unity derives lossyScale from
        /// the world matrix instead, so under a rotated parent with uneven scale the two give
        /// different values.
        /// </summary>
        public Vector3 lossyScale => (object)m_Parent == null ? GetLocalScale() : Vector3.Scale(m_Parent.lossyScale, GetLocalScale());

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);

        /// <summary>Rotates by the Euler angles about the transform's own axes.</summary>
        public void Rotate(Vector3 eulers) => m_LocalRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        // ---- hierarchy ----

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while ((object)t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            for (var t = parent; (object)t != null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot parent a transform to itself or one of its children.");
                    return;
                }
            }
            var worldPos = Vector3.zero;
            var worldRot = Quaternion.identity;
            var worldScale = Vector3.one;
            if (worldPositionStays)
            {
                worldPos = position;
                worldRot = rotation;
                worldScale = lossyScale;
            }
            var oldParent = m_Parent;
            oldParent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                var ps = (object)parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(
                    ps.x == 0f ? worldScale.x : worldScale.x / ps.x,
                    ps.y == 0f ? worldScale.y : worldScale.y / ps.y,
                    ps.z == 0f ? worldScale.z : worldScale.z / ps.z);
                rotation = worldRot;
                position = worldPos;
            }
            Engine.OnParentChanged(this, oldParent);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, unlike Unity, where a root's sibling index
            // orders the scene's root objects.
            if ((object)m_Parent == null)
            {
                return;
            }
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Whether this is the parent or lies under it (a transform counts as under itself).</summary>
        public bool IsChildOf(Transform parent) => this == parent || (object)m_Parent != null && m_Parent.IsChildOf(parent);

        /// <summary>A child by name, or by a path of names separated by '/'; inactive children are found too.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform found = null;
                foreach (var child in t.m_Children)
                {
                    if (!child.m_Destroyed && child.name == part)
                    {
                        found = child;
                        break;
                    }
                }
                if ((object)found == null)
                {
                    return null;
                }
                t = found;
            }
            return t;
        }

        /// <summary>
        /// Iterates a copy of the child list, so reparenting children inside a foreach still visits
        /// each one. Unity's enumerator reads the live list by index and can skip children moved
        /// out during the loop.
        /// </summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
    }
}
