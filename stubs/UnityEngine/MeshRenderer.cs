// Stand-in for UnityEngine.MeshRenderer (engine not available): a Renderer for a MeshFilter's mesh; nothing is drawn.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
