// Stand-in for UnityEngine.Font (engine not available): a named font asset; nothing is drawn.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
