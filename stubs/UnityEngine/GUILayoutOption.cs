// Stand-in for UnityEngine.GUILayoutOption (engine not available): a layout hint (a fixed width); nothing is laid out.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal float m_width;

		internal GUILayoutOption(float width)
		{
			m_width = width;
		}
	}
}
