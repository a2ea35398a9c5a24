// Stand-in for UnityEngine.AudioSource (engine not available): nothing is heard; isPlaying holds from Play until the clip's length has passed in unscaled time, or until Stop for a looping clip.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		internal AudioClip m_clip;
		internal float m_volume = 1f;
		internal bool m_loop;
		internal bool m_mute;
		// Play state, on Time.realtimeSinceStartup: the clip's end (infinite while looping).
		internal float m_clipEnd = float.NegativeInfinity;

		public AudioClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		public float volume
		{
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		public bool loop
		{
			get { return m_loop; }
			set
			{
				m_loop = value;
				// A clip already playing keeps going (looping) or ends after its current pass.
				if (clipPlaying()) m_clipEnd = value ? float.PositiveInfinity : now() + m_clip.length;
			}
		}

		public bool mute
		{
			get { return m_mute; }
			set { m_mute = value; }
		}

		public bool isPlaying
		{
			get { return clipPlaying(); }
		}

		// Starts the clip from its beginning.
		public void Play()
		{
			if (!m_clip)
			{
				m_clipEnd = float.NegativeInfinity;
				return;
			}
			if (m_loop) m_clipEnd = float.PositiveInfinity;
			else m_clipEnd = now() + m_clip.length;
		}

		public void Stop()
		{
			m_clipEnd = float.NegativeInfinity;
		}

		bool clipPlaying()
		{
			return now() < m_clipEnd;
		}

		static float now()
		{
			return Time.realtimeSinceStartup;
		}
	}
}
