// Stand-in for UnityEngine.Random (engine not available): seedable random numbers, seeded from the clock at start.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		// Seeded from the clock at start, as the engine does (EngineHost.Reset fixes it for tests).
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		Random() { }

		// Setting the seed restarts the sequence.
		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_Rng = new System.Random(value);
			}
		}

		// Between 0 and 1, both inclusive.
		public static float value { get { return s_Rng.Next(0, 16777217) / 16777216f; } }

		// Between min and max, both inclusive.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// From min (inclusive) to max (exclusive); min when they are equal.
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return s_Rng.Next(min, max);
			return min - s_Rng.Next(0, min - max);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}

		// A uniformly distributed rotation.
		public static Quaternion rotation
		{
			get
			{
				double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * 2.0 * Math.PI, u3 = s_Rng.NextDouble() * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
