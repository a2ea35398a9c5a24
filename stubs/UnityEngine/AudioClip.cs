// Stand-in for UnityEngine.AudioClip (engine not available): a sound asset with a length in seconds (1 s for a placeholder); nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_length = 1f;

		public float length
		{
			get { return m_length; }
			set { m_length = value; }
		}
	}
}
