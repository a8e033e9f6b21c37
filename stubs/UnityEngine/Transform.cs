// Stand-in for UnityEngine.Transform: the hierarchy (parent, ordered children, Find by path) and local/world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (Transform t = p; t != null; t = t.m_Parent)
                if (t == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (gameObject.activeInHierarchy != wasActive) gameObject.OnActivated(!wasActive);
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void SetSiblingIndex(int index)
        {
            // A root transform is left in place here, while Unity reorders it among the scene's
            // root objects.
            if (m_Parent == null) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // A child by name, or a path of names separated by '/'; inactive children too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public virtual Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public void Rotate(Vector3 axis, float angle) => m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);

        public Vector3 TransformPoint(Vector3 p)
        {
            p = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + localPosition;
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            p = Quaternion.Inverse(m_LocalRotation) * (p - localPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }
    }
}
