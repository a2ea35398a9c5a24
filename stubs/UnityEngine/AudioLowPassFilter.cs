// Stand-in for UnityEngine.AudioLowPassFilter (engine not available): keeps its cutoff frequency; nothing is heard.
namespace UnityEngine
{
	public class AudioLowPassFilter : Behaviour
	{
		internal float m_cutoffFrequency = 5000f;

		public float cutoffFrequency
		{
			get { return m_cutoffFrequency; }
			set { m_cutoffFrequency = Mathf.Clamp(value, 10f, 22000f); }
		}
	}
}
