// Stand-in for pumpkin.display.GraphicsDrawOP (UI library not available): one recorded draw operation.
using UnityEngine;
using pumpkin.geom;

namespace pumpkin.display
{
	public class GraphicsDrawOP
	{
		public Color color;
		public float drawHeight;
		public float drawWidth;
		public Material material;
		public Matrix matrix = new Matrix();
		public float x;
		public float y;
	}
}
