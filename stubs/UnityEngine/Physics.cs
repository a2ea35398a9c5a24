// Stand-in for UnityEngine.Physics (engine not available): queries answered from the enabled colliders of active objects and their layers,
// and a plain fixed step: bodies move by their velocity and new contacts send OnTriggerEnter / OnCollisionEnter (no rotation, no friction).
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
			return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			List<RaycastHit> hits = raycastAll(origin, direction, distance, layerMask);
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

		// ---- the fixed step (EngineHost runs it after FixedUpdate) ----

		// The collider pairs (instance ids) that touched in the last step: a contact sends its message once.
		internal static HashSet<long> s_contacts = new HashSet<long>();

		// Non-kinematic bodies move by their velocity (drag and frozen axes applied) along the ground;
		// then each new contact of two colliders, one of them on a body, sends its message to both.
		internal static void step(float dt)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody body = (Rigidbody)o;
				if (body.m_isKinematic) continue;
				Vector3 v = body.m_velocity / (1f + dt * body.m_drag);
				if ((body.m_constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
				if ((body.m_constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
				if ((body.m_constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
				body.m_velocity = v;
				body.transform.position += new Vector3(v.x, 0f, v.z) * dt;
			}
			List<Collider> colliders = liveColliders(AllLayers);
			Rigidbody[] bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
			HashSet<long> touching = new HashSet<long>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ba = bodies[i], bb = bodies[j];
					bool trigger = a.m_isTrigger || b.m_isTrigger;
					bool moving = (ba && !ba.m_isKinematic) || (bb && !bb.m_isKinematic);
					if (!a.m_enabled || !b.m_enabled || (object)ba == bb || !(trigger ? ba || bb : moving)) continue;
					Vector3 normal;
					float depth;
					if (!overlap(a, b, out normal, out depth)) continue;
					long key = ((long)a.m_instanceId << 32) | (uint)b.m_instanceId;
					touching.Add(key);
					if (!trigger)
					{
						push(ba, normal, depth, bb && !bb.m_isKinematic);
						push(bb, -normal, depth, ba && !ba.m_isKinematic);
					}
					if (s_contacts.Contains(key)) continue;
					if (trigger)
					{
						send(a, "OnTriggerEnter", b);
						send(b, "OnTriggerEnter", a);
					}
					else
					{
						send(a, "OnCollisionEnter", new Collision(bb ? bb.gameObject : b.gameObject, new ContactPoint(normal)));
						send(b, "OnCollisionEnter", new Collision(ba ? ba.gameObject : a.gameObject, new ContactPoint(-normal)));
					}
				}
			}
			s_contacts = touching;
		}

		// Whether two shapes overlap; normal points from b towards a, depth is how far they overlap.
		static bool overlap(Collider a, Collider b, out Vector3 normal, out float depth)
		{
			float ra, rb;
			Vector3 pa = a.core(b.bounds.center, out ra), pb = b.core(pa, out rb);
			for (int i = 0; i < 3; i++)
			{
				pa = a.core(pb, out ra);
				pb = b.core(pa, out rb);
			}
			float distance = (pa - pb).magnitude;
			normal = (pa - pb) / distance;
			depth = ra + rb - distance;
			if (distance > 1e-5f) return depth > 0f;
			// A core inside the other shape: out along the ground axis where the boxes overlap least.
			Bounds boundsA = a.bounds, boundsB = b.bounds;
			float x = Mathf.Min(boundsA.max.x, boundsB.max.x) - Mathf.Max(boundsA.min.x, boundsB.min.x);
			float z = Mathf.Min(boundsA.max.z, boundsB.max.z) - Mathf.Max(boundsA.min.z, boundsB.min.z);
			bool alongX = x < z;
			float side = alongX ? boundsA.center.x - boundsB.center.x : boundsA.center.z - boundsB.center.z;
			normal = alongX ? new Vector3(side < 0f ? -1f : 1f, 0f, 0f) : new Vector3(0f, 0f, side < 0f ? -1f : 1f);
			depth = alongX ? x : z;
			return true;
		}

		// A moving body is pushed out of a solid contact along normal (half way when the other moves
		// too) and loses its speed into it.
		static void push(Rigidbody body, Vector3 normal, float depth, bool shared)
		{
			if (!body || body.m_isKinematic) return;
			body.transform.position += new Vector3(normal.x, 0f, normal.z) * (shared ? depth * 0.5f : depth);
			float into = Vector3.Dot(body.m_velocity, normal);
			if (into < 0f) body.m_velocity -= normal * into;
		}

		// A contact message goes to the collider's object and to its body's object.
		static void send(Collider c, string message, object value)
		{
			if (c.m_destroyed) return;
			c.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = c.attachedRigidbody;
			if (body && body.gameObject != c.gameObject) body.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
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
