// Stand-in for UnityEngine.Touch (engine not available): one finger on the screen, as the host sets it (EngineHost.SetTouches).
namespace UnityEngine
{
	public struct Touch
	{
		int m_FingerId;
		Vector2 m_Position;
		Vector2 m_DeltaPosition;
		TouchPhase m_Phase;
		int m_TapCount;

		public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }

		// Pixels from the bottom left of the screen.
		public Vector2 position { get { return m_Position; } set { m_Position = value; } }

		public Vector2 deltaPosition { get { return m_DeltaPosition; } set { m_DeltaPosition = value; } }

		public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }

		public int tapCount { get { return m_TapCount; } set { m_TapCount = value; } }
	}
}
