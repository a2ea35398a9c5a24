// Stand-in for UnityEngine.Mesh (engine not available): keeps vertices, colors and per-submesh indices; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Color[] m_colors = new Color[0];
		List<int[]> m_indices = new List<int[]> { new int[0] };

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public int subMeshCount
		{
			get { return m_indices.Count; }
			set
			{
				if (value < 0) value = 0;
				while (m_indices.Count < value) m_indices.Add(new int[0]);
				if (m_indices.Count > value) m_indices.RemoveRange(value, m_indices.Count - value);
			}
		}

		public int[] GetIndices(int submesh)
		{
			if (submesh < 0 || submesh >= m_indices.Count)
			{
				Debug.LogError("Failed getting indices. Submesh index is out of bounds.");
				return new int[0];
			}
			return (int[])m_indices[submesh].Clone();
		}

		// Nothing is drawn or culled, so there are no bounds to keep.
		public void RecalculateBounds()
		{
		}
	}
}
