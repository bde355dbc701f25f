// Stand-in for UnityEngine.RaycastHit: the result shell; the physics stand-in adds collider and fills it.

namespace UnityEngine
{
    // Result of a physics query; the physics stand-in fills it through the internal setters.
    public partial struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Component m_Collider;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }
}
