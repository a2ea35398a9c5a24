// Stand-in for UnityEngine.Shader (engine not available): a named shader asset; nothing is drawn.
namespace UnityEngine
{
	public class Shader : Object
	{
	}
}
