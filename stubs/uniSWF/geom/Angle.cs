// Stand-in for pumpkin.geom.Angle (UI library not available): an angle in degrees, 0 along +x, counter-clockwise.
using System;
using UnityEngine;

namespace pumpkin.geom
{
	public class Angle
	{
		public Angle(float deg)
		{
			degrees = deg;
		}

		public float degrees { get; set; }

		/// <summary>The direction from a to b in degrees, e.g. (0,0) to (0,1) is 90.</summary>
		public static float angleBetweenDeg(Vector2 a, Vector2 b)
		{
			return (float)(Math.Atan2(b.y - a.y, b.x - a.x) * 180.0 / Math.PI);
		}

		/// <summary>The same angle in [0, 360), e.g. -90 gives 270 and 450 gives 90.</summary>
		public static float normaliseAngleDeg(float deg)
		{
			float d = deg % 360f;
			if (d < 0) d += 360f;
			if (d >= 360f) d -= 360f;
			return d;
		}

		/// <summary>The point at this distance in this direction on the XZ plane (x = cos, z = sin, y = 0).</summary>
		public Vector3 projectPointVector3XZ(float distance)
		{
			double rad = degrees * Math.PI / 180.0;
			return new Vector3((float)(Math.Cos(rad) * distance), 0f, (float)(Math.Sin(rad) * distance));
		}
	}
}
