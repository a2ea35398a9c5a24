// Stand-in for UnityEngine.Touch (engine not available): one finger on the screen, as the host sets it (EngineHost.SetTouches).
namespace UnityEngine
{
	public struct Touch
	{
		int m_FingerId;
		Vector2 m_Position;

		public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }

		// Pixels from the bottom left of the screen.
		public Vector2 position { get { return m_Position; } set { m_Position = value; } }
	}
}
