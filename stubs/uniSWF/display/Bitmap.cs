// Stand-in for pumpkin.display.Bitmap (UI library not available): shows a texture; its size is the texture's.
using UnityEngine;

namespace pumpkin.display
{
	public class Bitmap : DisplayObjectContainer
	{
		readonly Texture m_Texture;

		public Bitmap(Texture texture)
		{
			m_Texture = texture;
		}

		/// <summary>A bitmap of the texture placed at x, y (smoothing and snapping are only drawing options).</summary>
		public Bitmap(Texture texture, float x, float y, string smoothing, bool b) : this(texture)
		{
			this.x = x;
			this.y = y;
		}

		public Graphics graphics
		{
			get {
				if (m_Graphics == null) m_Graphics = new Graphics();
				return m_Graphics;
			}
		}

		internal override bool drawnBounds(out Rect bounds)
		{
			bool has = base.drawnBounds(out bounds);
			if (m_Texture == null) return has;
			Rect tex = new Rect(0, 0, m_Texture.width, m_Texture.height);
			bounds = has ? union(bounds, tex) : tex;
			return true;
		}
	}
}
