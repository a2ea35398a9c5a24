// Stand-in for pumpkin.geom.Rectangle (UI library not available): a rectangle by its top-left corner and size.
using System;
using UnityEngine;

namespace pumpkin.geom
{
	public class Rectangle
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rectangle()
		{
		}

		public Rectangle(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect rect
		{
			get { return new Rect(x, y, width, height); }
		}

		/// <summary>The overlap of the two; an empty rectangle (all 0) if they do not overlap.</summary>
		public Rectangle intersection(Rectangle toIntersect)
		{
			float left = Math.Max(x, toIntersect.x);
			float top = Math.Max(y, toIntersect.y);
			float right = Math.Min(x + width, toIntersect.x + toIntersect.width);
			float bottom = Math.Min(y + height, toIntersect.y + toIntersect.height);
			if (right <= left || bottom <= top) return new Rectangle();
			return new Rectangle(left, top, right - left, bottom - top);
		}

		public override string ToString()
		{
			return "(x=" + x + ", y=" + y + ", w=" + width + ", h=" + height + ")";
		}
	}
}
