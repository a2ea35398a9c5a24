// Stand-in for UnityEngine.AudioSource (engine not available): nothing is heard; isPlaying holds from Play until the clip's length (at its pitch) has passed in unscaled time, or until Stop for a looping clip.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		internal AudioClip m_clip;
		internal float m_volume = 1f;
		internal float m_pitch = 1f;
		internal bool m_loop;
		internal bool m_mute;
		// Play state, on Time.realtimeSinceStartup: the clip's end (infinite while looping), the
		// end of the last one-shot, and the clip's time left when paused (negative: not paused).
		internal float m_clipEnd = float.NegativeInfinity;
		internal float m_oneShotEnd = float.NegativeInfinity;
		internal float m_pausedLeft = -1f;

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

		public float pitch
		{
			get { return m_pitch; }
			set { m_pitch = value; }
		}

		public bool loop
		{
			get { return m_loop; }
			set
			{
				m_loop = value;
				// A clip already playing keeps going (looping) or ends after its current pass.
				if (clipPlaying()) m_clipEnd = value ? float.PositiveInfinity : now() + duration(m_clip);
			}
		}

		public bool mute
		{
			get { return m_mute; }
			set { m_mute = value; }
		}

		public bool isPlaying
		{
			get { return clipPlaying() || now() < m_oneShotEnd; }
		}

		// Starts the clip, or resumes it where Pause held it.
		public void Play()
		{
			float left = m_pausedLeft;
			m_pausedLeft = -1f;
			if (!m_clip)
			{
				m_clipEnd = float.NegativeInfinity;
				return;
			}
			if (m_loop) m_clipEnd = float.PositiveInfinity;
			else m_clipEnd = now() + (left >= 0f ? left : duration(m_clip));
		}

		public void Stop()
		{
			m_clipEnd = float.NegativeInfinity;
			m_oneShotEnd = float.NegativeInfinity;
			m_pausedLeft = -1f;
		}

		// Holds the clip where it is (one-shots end); Play resumes it.
		public void Pause()
		{
			if (!clipPlaying()) return;
			m_pausedLeft = m_clipEnd - now();
			m_clipEnd = float.NegativeInfinity;
			m_oneShotEnd = float.NegativeInfinity;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (!clip) return;
			m_oneShotEnd = Mathf.Max(m_oneShotEnd, now() + duration(clip));
		}

		bool clipPlaying()
		{
			return now() < m_clipEnd;
		}

		float duration(AudioClip c)
		{
			float speed = Mathf.Abs(m_pitch);
			return speed <= 0f ? float.PositiveInfinity : c.length / speed;
		}

		static float now()
		{
			return Time.realtimeSinceStartup;
		}
	}
}
