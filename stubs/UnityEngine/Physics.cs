// Stand-in for UnityEngine.Physics (engine not available): queries answered from the enabled colliders of active objects and their layers; no simulation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Physics
	{
		// Layer 2 is Unity's "Ignore Raycast".
		internal const int DefaultRaycastLayers = ~(1 << 2);
		internal const int AllLayers = ~0;

		public static bool Raycast(Vector3 origin, Vector3 direction)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, Mathf.Infinity);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			List<RaycastHit> hits = raycastAll(origin, direction, distance, DefaultRaycastLayers);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in liveColliders(AllLayers))
			{
				if (c.distanceTo(position) <= radius) found.Add(c);
			}
			return found.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius)
		{
			foreach (Collider c in liveColliders(DefaultRaycastLayers))
			{
				if (c.distanceTo(position) <= radius) return true;
			}
			return false;
		}

		// Every hit along the ray within maxDistance, nearest first.
		internal static List<RaycastHit> raycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude <= 0f || maxDistance < 0f) return hits;
			Vector3 dir = direction.normalized;
			foreach (Collider c in liveColliders(layerMask))
			{
				float distance;
				Vector3 normal;
				if (!c.raycast(origin, dir, maxDistance, out distance, out normal)) continue;
				RaycastHit hit = new RaycastHit();
				hit.point = origin + dir * distance;
				hit.normal = normal;
				hit.distance = distance;
				hit.m_Collider = c;
				hits.Add(hit);
			}
			// OrderBy is stable: equal distances keep the colliders' creation order.
			return hits.OrderBy(h => h.distance).ToList();
		}

		// Enabled colliders on active objects whose layer is in the mask.
		internal static List<Collider> liveColliders(int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
				result.Add(c);
			}
			return result;
		}
	}
}
