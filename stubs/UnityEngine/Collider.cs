// Stand-in for UnityEngine.Collider (engine not available): a shape placed by its transform that Physics queries and the fixed step's contacts answer from.
namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool m_enabled = true;
		internal bool m_isTrigger;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}

		// The rigidbody on this object or its nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent(typeof(Rigidbody)) as Rigidbody;
					if (body) return body;
				}
				return null;
			}
		}

		// World-space axis-aligned box around the shape.
		public Bounds bounds
		{
			get { return worldBounds(); }
		}

		// ---- shape (overridden by the concrete colliders; a bare Collider has none) ----

		internal virtual Bounds worldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// Distance from a world point to the shape (0 when inside).
		internal virtual float distanceTo(Vector3 point)
		{
			return float.PositiveInfinity;
		}

		// The shape as a core nearest to toward, rounded by radius: a sphere's centre, the nearest
		// point of a capsule's segment, or of a box (radius 0).
		internal virtual Vector3 core(Vector3 toward, out float radius)
		{
			radius = 0f;
			return transform.position;
		}

		// Where a ray (unit direction) first enters the shape within maxDistance. A ray that starts
		// inside the shape does not hit it.
		internal virtual bool raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		// The collider's frame: its transform's position and rotation, in world units.
		internal Vector3 toFrame(Vector3 worldPoint)
		{
			return Quaternion.Inverse(transform.rotation) * (worldPoint - transform.position);
		}

		internal Vector3 fromFrame(Vector3 framePoint)
		{
			return transform.position + transform.rotation * framePoint;
		}

		internal static Vector3 abs(Vector3 v)
		{
			return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		}

		internal static float maxComponent(Vector3 v)
		{
			return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
		}

		// First entry of a ray into a sphere; none when the ray starts inside.
		internal static bool raySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance)
		{
			distance = 0f;
			Vector3 m = origin - center;
			float c = Vector3.Dot(m, m) - radius * radius;
			if (c <= 0f) return false;
			float b = Vector3.Dot(m, direction);
			float disc = b * b - c;
			if (disc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f) return false;
			distance = t;
			return true;
		}
	}
}
