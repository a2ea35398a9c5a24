// Stand-in for UnityEngine.GUIUtility (engine not available): IMGUI state; no control is ever grabbed, so hotControl stays 0 unless set.
namespace UnityEngine
{
	public class GUIUtility
	{
		static int s_hotControl;

		public static int hotControl
		{
			get { return s_hotControl; }
			set { s_hotControl = value; }
		}
	}
}
