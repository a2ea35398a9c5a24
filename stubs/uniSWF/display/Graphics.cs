// Stand-in for pumpkin.display.Graphics (UI library not available): records draw operations; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.display
{
	public class Graphics
	{
		public List<GraphicsDrawOP> drawOPs = new List<GraphicsDrawOP>();

		internal Graphics()
		{
		}

		public void clear()
		{
			drawOPs.Clear();
		}

		public void drawSolidRectangle(Color color, float x, float y, float width, float height)
		{
			GraphicsDrawOP op = new GraphicsDrawOP();
			op.color = color;
			op.x = x;
			op.y = y;
			op.drawWidth = width;
			op.drawHeight = height;
			drawOPs.Add(op);
		}

		/// <summary>The box around everything drawn, in the owner's space; false if nothing is drawn.</summary>
		internal bool getBounds(out Rect bounds)
		{
			bounds = new Rect();
			if (drawOPs.Count == 0) return false;
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			foreach (GraphicsDrawOP op in drawOPs) {
				Rect r = op.matrix.transformRect(new Rect(op.x, op.y, op.drawWidth, op.drawHeight));
				if (r.x < minX) minX = r.x;
				if (r.y < minY) minY = r.y;
				if (r.x + r.width > maxX) maxX = r.x + r.width;
				if (r.y + r.height > maxY) maxY = r.y + r.height;
			}
			bounds = new Rect(minX, minY, maxX - minX, maxY - minY);
			return true;
		}
	}
}
