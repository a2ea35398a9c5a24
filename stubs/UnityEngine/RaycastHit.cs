// Stand-in for UnityEngine.RaycastHit (engine not available): what a Physics raycast hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }

		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }

		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		public Collider collider { get { return m_Collider; } }
	}
}
