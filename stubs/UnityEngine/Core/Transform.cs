// Stand-in for UnityEngine.Transform (Unity is not available here): hierarchy and local/world conversions (T*R*S).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : CoreMath.Mul(m_Parent.rotation, m_LocalRotation); }
            set { m_LocalRotation = m_Parent == null ? value : CoreMath.Mul(CoreMath.Inverse(m_Parent.rotation), value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// lossyScale multiplies the parent's lossyScale and localScale component by component and
        /// ignores every rotation. Unity derives it from the world matrix, so the two differ under
        /// a rotated parent with non-uniform scale. SetParent divides by this same value when it
        /// keeps world scale.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : CoreMath.Mul(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 right
        {
            get { return CoreMath.Rotate(rotation, new Vector3(1f, 0f, 0f)); }
        }

        public Vector3 up
        {
            get { return CoreMath.Rotate(rotation, new Vector3(0f, 1f, 0f)); }
        }

        public Vector3 forward
        {
            get { return CoreMath.Rotate(rotation, new Vector3(0f, 0f, 1f)); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                // Unity throws a UnityException with this message, while this stub throws
                // ArgumentOutOfRangeException, so a catch written for one type misses the other.
                throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            }
            return m_Children[index];
        }

        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.m_GameObject.m_Name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_Parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(parent))
            {
                parent = null;
            }
            if (parent == m_Parent)
            {
                return;
            }
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Can't set the parent of '" + name + "' to one of its own children.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SceneManagement.SceneData scene = m_GameObject != null ? m_GameObject.SceneOf() : null;
            bool wasActive = m_GameObject != null && m_GameObject.activeInHierarchy;
            AttachRaw(parent);
            if (parent == null && m_GameObject != null)
            {
                m_GameObject.m_Scene = scene;
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                m_LocalScale = parent == null ? worldScale : CoreMath.Div(worldScale, parent.lossyScale);
            }
            if (m_GameObject != null && m_GameObject.activeInHierarchy != wasActive)
            {
                CoreRuntime.RefreshTree(m_GameObject);
            }
        }

        internal void AttachRaw(Transform parent)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(this);
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 v = m_LocalPosition + CoreMath.Rotate(m_LocalRotation, CoreMath.Mul(m_LocalScale, position));
            return m_Parent == null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 v = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            return CoreMath.Div(CoreMath.Rotate(CoreMath.Inverse(m_LocalRotation), v - m_LocalPosition), m_LocalScale);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return CoreMath.Rotate(rotation, direction);
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return CoreMath.Rotate(CoreMath.Inverse(rotation), direction);
        }

        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = CoreMath.Mul(m_LocalRotation, Quaternion.Euler(eulers));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            m_LocalRotation = CoreMath.Mul(m_LocalRotation, CoreMath.AngleAxis(angle, axis));
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 forward = worldPosition - position;
            if (forward.x != 0f || forward.y != 0f || forward.z != 0f)
            {
                rotation = Quaternion.LookRotation(forward, worldUp);
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy of the child list taken at the call, so reparenting inside the
            // loop does not change what it visits. Unity's enumerator reads the live children by
            // index.
            return m_Children.ToArray().GetEnumerator();
        }
    }
}
