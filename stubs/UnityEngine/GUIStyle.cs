// Stand-in for UnityEngine.GUIStyle (engine not available): a look for IMGUI controls; nothing is drawn, so it holds nothing.
namespace UnityEngine
{
	public class GUIStyle
	{
	}
}
