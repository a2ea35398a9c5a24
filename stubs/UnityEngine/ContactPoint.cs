// Stand-in for UnityEngine.ContactPoint (engine not available): one contact of a Collision.
namespace UnityEngine
{
	public struct ContactPoint
	{
		Vector3 m_Normal;

		internal ContactPoint(Vector3 normal)
		{
			m_Normal = normal;
		}

		public Vector3 normal { get { return m_Normal; } }
	}
}
