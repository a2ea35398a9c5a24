// Stand-in for the UI library's mesh builder (UI library not available): makes the mesh a stage would be drawn with; it stays empty.
using UnityEngine;

public class GraphicsGenerator
{
	Mesh m_Mesh;

	internal GraphicsGenerator()
	{
	}

	/// <summary>The (empty) mesh the renderer would draw.</summary>
	public Mesh applyToMeshRenderer(MeshRenderer renderer)
	{
		if (m_Mesh == null) m_Mesh = new Mesh();
		return m_Mesh;
	}
}
