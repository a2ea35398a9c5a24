// Stand-in for pumpkin.geom.VectorUtils (UI library not available): vector helpers.
using UnityEngine;

namespace pumpkin.geom
{
	public class VectorUtils
	{
		/// <summary>A vector of random components in [-x, x], [-y, y], [-z, z] (a range of 0 gives 0); v is not changed.</summary>
		public static Vector3 RandomClone(Vector3 v, float x, float y, float z)
		{
			return new Vector3(Random.Range(-x, x), Random.Range(-y, y), Random.Range(-z, z));
		}
	}
}
