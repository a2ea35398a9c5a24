// Stand-in for UnityEngine.Collision (engine not available): contact data, made by the physics step for OnCollisionEnter.
namespace UnityEngine
{
	public class Collision
	{
		GameObject m_gameObject;
		ContactPoint[] m_contacts;

		internal Collision(GameObject gameObject, params ContactPoint[] contacts)
		{
			m_gameObject = gameObject;
			m_contacts = contacts ?? new ContactPoint[0];
		}

		// The object that was hit.
		public GameObject gameObject { get { return m_gameObject; } }

		public ContactPoint[] contacts { get { return m_contacts; } }
	}
}
