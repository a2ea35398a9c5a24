// Stand-in for pumpkin.geom.Matrix (UI library not available): a 2D affine matrix, x' = a*x + c*y + tx, y' = b*x + d*y + ty.
using System;
using UnityEngine;

namespace pumpkin.geom
{
	public class Matrix
	{
		public float a = 1;
		public float b;
		public float c;
		public float d = 1;
		public float tx;
		public float ty;

		/// <summary>Position, scale, then rotation in degrees (clockwise on the y-down stage).</summary>
		internal static Matrix fromTransform(float x, float y, float scaleX, float scaleY, float rotation)
		{
			double rad = rotation * Math.PI / 180.0;
			float cos = (float)Math.Cos(rad);
			float sin = (float)Math.Sin(rad);
			Matrix m = new Matrix();
			m.a = cos * scaleX;
			m.b = sin * scaleX;
			m.c = -sin * scaleY;
			m.d = cos * scaleY;
			m.tx = x;
			m.ty = y;
			return m;
		}

		/// <summary>outer applied after inner.</summary>
		internal static Matrix multiply(Matrix outer, Matrix inner)
		{
			Matrix m = new Matrix();
			m.a = outer.a * inner.a + outer.c * inner.b;
			m.b = outer.b * inner.a + outer.d * inner.b;
			m.c = outer.a * inner.c + outer.c * inner.d;
			m.d = outer.b * inner.c + outer.d * inner.d;
			m.tx = outer.a * inner.tx + outer.c * inner.ty + outer.tx;
			m.ty = outer.b * inner.tx + outer.d * inner.ty + outer.ty;
			return m;
		}

		/// <summary>The inverse; a matrix that squashes everything (scale 0) only undoes its translation.</summary>
		internal Matrix inverse()
		{
			Matrix m = new Matrix();
			float det = a * d - b * c;
			if (det == 0) {
				m.tx = -tx;
				m.ty = -ty;
				return m;
			}
			m.a = d / det;
			m.b = -b / det;
			m.c = -c / det;
			m.d = a / det;
			m.tx = (c * ty - d * tx) / det;
			m.ty = (b * tx - a * ty) / det;
			return m;
		}

		internal Vector2 transformPoint(Vector2 p)
		{
			return new Vector2(a * p.x + c * p.y + tx, b * p.x + d * p.y + ty);
		}

		/// <summary>The axis-aligned box around the transformed corners of r.</summary>
		internal Rect transformRect(Rect r)
		{
			Vector2 p1 = transformPoint(new Vector2(r.x, r.y));
			Vector2 p2 = transformPoint(new Vector2(r.x + r.width, r.y));
			Vector2 p3 = transformPoint(new Vector2(r.x, r.y + r.height));
			Vector2 p4 = transformPoint(new Vector2(r.x + r.width, r.y + r.height));
			float minX = Math.Min(Math.Min(p1.x, p2.x), Math.Min(p3.x, p4.x));
			float maxX = Math.Max(Math.Max(p1.x, p2.x), Math.Max(p3.x, p4.x));
			float minY = Math.Min(Math.Min(p1.y, p2.y), Math.Min(p3.y, p4.y));
			float maxY = Math.Max(Math.Max(p1.y, p2.y), Math.Max(p3.y, p4.y));
			return new Rect(minX, minY, maxX - minX, maxY - minY);
		}

		public override string ToString()
		{
			return "(a=" + a + ", b=" + b + ", c=" + c + ", d=" + d + ", tx=" + tx + ", ty=" + ty + ")";
		}
	}
}
