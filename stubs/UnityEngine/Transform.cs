// Stand-in for UnityEngine.Transform and RectTransform: parent and children in sibling order, and
// positions, rotations and scales as plain stored values (world position = parent's position plus
// the local position; no rotation or scale in that sum).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition = Vector3.zero;
        private Vector3 m_localEulerAngles = Vector3.zero;
        private Vector3 m_localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool wasLive = gameObject.IsLive;
            SetParentInternal(parent, worldPositionStays);
            EngineLoop.LiveChanged(gameObject, wasLive);
        }

        internal void SetParentInternal(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (!ReferenceEquals(m_parent, null))
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = parent;
            if (!ReferenceEquals(parent, null))
            {
                parent.m_children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(m_parent, null) ? m_localPosition : m_parent.position + m_localPosition; }
            set { m_localPosition = ReferenceEquals(m_parent, null) ? value : value - m_parent.position; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localEulerAngles; }
            set { m_localEulerAngles = value; }
        }

        public Vector3 eulerAngles
        {
            // World angles here are the parent's Euler angles plus the local ones, axis by axis;
            // Unity composes rotations as quaternions, so results differ once more than one axis
            // is turned.
            get { return ReferenceEquals(m_parent, null) ? m_localEulerAngles : m_parent.eulerAngles + m_localEulerAngles; }
            set { m_localEulerAngles = ReferenceEquals(m_parent, null) ? value : value - m_parent.eulerAngles; }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(localEulerAngles); }
            set { localEulerAngles = value.eulerAngles; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        internal virtual void CopyValuesTo(Transform target)
        {
            target.m_localPosition = m_localPosition;
            target.m_localEulerAngles = m_localEulerAngles;
            target.m_localScale = m_localScale;
        }
    }

    public class RectTransform : Transform
    {
        private Vector2 m_sizeDelta = new Vector2(100f, 100f);

        // With centred anchors and pivot, the anchored position is the local position's x and y.
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; }
        }

        public Rect rect
        {
            // The rect is always centred on the object; Unity places it according to the
            // RectTransform's actual pivot.
            get { return new Rect(-m_sizeDelta.x / 2f, -m_sizeDelta.y / 2f, m_sizeDelta.x, m_sizeDelta.y); }
        }

        internal override void CopyValuesTo(Transform target)
        {
            base.CopyValuesTo(target);
            RectTransform rectTarget = target as RectTransform;
            if (!ReferenceEquals(rectTarget, null))
            {
                rectTarget.m_sizeDelta = m_sizeDelta;
            }
        }
    }
}
