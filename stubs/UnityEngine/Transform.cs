// Stand-in for the engine's Transform: the hierarchy and local placement (a world position is the parent's plus the local one).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform> ();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        [SerializeField] Quaternion m_Rotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent (value, true); }
        }

        public void SetParent (Transform newParent)
        {
            SetParent (newParent, true);
        }

        public void SetParent (Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTransform != null)
                parentTransform.children.Remove (this);
            else
                Engine.roots.Remove (this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add (this);
            else
                Engine.roots.Add (this);
            if (worldPositionStays)
                position = world;
            Engine.Refresh (gameObject);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild (int index)
        {
            return children [index];
        }

        public Transform Find (string path)
        {
            Transform t = this;
            foreach (string part in path.Split ('/')) {
                t = t.children.Find (c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? m_LocalPosition : parentTransform.position + m_LocalPosition; }
            set { m_LocalPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Quaternion rotation
        {
            get { return m_Rotation; }
            // The value is stored as is and never combined with the parent's rotation, unlike
            // Unity, where rotation is the world rotation and localRotation the one relative to
            // the parent.
            set { m_Rotation = value; }
        }

        public void Rotate (float xAngle, float yAngle, float zAngle)
        {
            m_Rotation = m_Rotation * Quaternion.Euler (xAngle, yAngle, zAngle);
        }
    }
}
