// Stand-in for UnityEngine.QualitySettings (engine not available): fixed "Good" settings, settable; nothing is drawn.
namespace UnityEngine
{
	public class QualitySettings
	{
		static int s_antiAliasing;
		static float s_lodBias = 1f;
		static int s_masterTextureLimit;

		public static int antiAliasing
		{
			get { return s_antiAliasing; }
			set { s_antiAliasing = value; }
		}

		public static float lodBias
		{
			get { return s_lodBias; }
			set { s_lodBias = value; }
		}

		public static int masterTextureLimit
		{
			get { return s_masterTextureLimit; }
			set { s_masterTextureLimit = value; }
		}

		// Index 3 ("Good") of Unity's six default levels.
		public static int GetQualityLevel()
		{
			return 3;
		}
	}
}
