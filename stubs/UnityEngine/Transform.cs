// Part of the stand-in for the Unity engine: Transform (TRS hierarchy: world = parent * T*R*S).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Transform, which can be enumerated with foreach over its direct children and
    /// has public root and lossyScale, this one has no enumerator and keeps root and lossyScale
    /// internal. Game code can reach children only through childCount, GetChild and Find.
    /// </summary>
    public class Transform : Component
    {
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;
        Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Transform parent { get => m_parent; set => SetParent(value, true); }

        /// <summary>
        /// Unity also has a one-argument SetParent(parent), which acts as this call with
        /// worldPositionStays true. The stub has only this two-argument form.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_parent)) return;
            for (Transform t = parent; t != null; t = t.m_parent)
                if (ReferenceEquals(t, this))
                {
                    Engine.LogError("Cannot make '" + name + "' a child of itself or of its own child");
                    return;
                }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_localScale = parent == null ? ws : Divide(ws, parent.lossyScale);
            }
            Engine.HierarchyChanged(gameObject);
        }

        internal void SetParentRaw(Transform parent)
        {
            if (m_parent != null) m_parent.children.Remove(this);
            m_parent = parent;
            if (parent != null) parent.children.Add(this);
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        // A direct child by name (a "a/b" path walks down several levels, as in Unity).
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in current.children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }

        public Vector3 localEulerAngles
        {
            get => m_localRotation.eulerAngles;
            set => m_localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : Quaternion.Mul(m_parent.rotation, m_localRotation);
            set => m_localRotation = m_parent == null
                ? value : Quaternion.Mul(Quaternion.Inverse(m_parent.rotation), value);
        }

        internal Vector3 lossyScale =>
            m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 forward
        {
            get => Quaternion.Rotate(rotation, Vector3.forward);
            set => rotation = Quaternion.LookRotation(value, Vector3.up);
        }

        public Vector3 right
        {
            get => Quaternion.Rotate(rotation, Vector3.right);
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 f = worldPosition - position;
            if (f.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(f, worldUp);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion e = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_localRotation = Quaternion.Mul(m_localRotation, e);
            else rotation = Quaternion.Mul(e, rotation);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position = position + translation;
            else position = position + Quaternion.Rotate(rotation, translation);
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Rotate(m_localRotation, Vector3.Scale(m_localScale, position)) + m_localPosition;
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 v = m_parent == null ? position : m_parent.InverseTransformPoint(position);
            return Divide(Quaternion.Rotate(Quaternion.Inverse(m_localRotation), v - m_localPosition), m_localScale);
        }

        internal void CopyLocal(Transform source)
        {
            m_localPosition = source.m_localPosition;
            m_localRotation = source.m_localRotation;
            m_localScale = source.m_localScale;
        }

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }
}
