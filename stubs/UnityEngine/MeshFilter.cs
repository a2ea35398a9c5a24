// Stand-in for UnityEngine.MeshFilter (engine not available): holds the mesh of its object.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		internal Mesh m_mesh;

		public Mesh mesh
		{
			get { return m_mesh; }
			set { m_mesh = value; }
		}
	}
}
