// Stand-in for UnityEngine.TextureWrapMode (engine not available): texture wrapping.
namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}
}
