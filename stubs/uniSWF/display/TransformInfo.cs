// Stand-in for the UI library's source-transform record (UI library not available): where the art placed a display object.
using UnityEngine;
using pumpkin.geom;

namespace pumpkin.display
{
	public class TransformInfo
	{
		public Vector2 cachedScale = Vector2.one;
		public float height;
		public Matrix matrix = new Matrix();
		public float width;
	}
}
