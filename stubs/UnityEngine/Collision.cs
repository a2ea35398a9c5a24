// Stand-in for UnityEngine.Collision (engine not available): contact data; the engine makes none, the level's code and tests build and send them.
namespace UnityEngine
{
	public class Collision
	{
		GameObject m_gameObject;
		ContactPoint[] m_contacts;

		public Collision(GameObject gameObject, params ContactPoint[] contacts)
		{
			m_gameObject = gameObject;
			m_contacts = contacts ?? new ContactPoint[0];
		}

		// The object that was hit.
		public GameObject gameObject { get { return m_gameObject; } }

		public ContactPoint[] contacts { get { return m_contacts; } }
	}
}
