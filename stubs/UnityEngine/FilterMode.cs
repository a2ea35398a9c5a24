// Stand-in for UnityEngine.FilterMode (engine not available): texture filtering.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}
}
