// Stand-in for UnityEngine.Renderer (engine not available): nothing is drawn; keeps its enabled flag and material.
namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool m_enabled = true;
		internal Material m_material;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public Material material
		{
			get { return m_material; }
			set { m_material = value; }
		}
	}
}
