// Stand-in for UnityEngine.NPOTSupport (engine not available): support for non-power-of-two textures.
namespace UnityEngine
{
	public enum NPOTSupport
	{
		None = 0,
		Restricted = 1,
		Full = 2
	}
}
