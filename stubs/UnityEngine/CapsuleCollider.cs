// Stand-in for UnityEngine.CapsuleCollider (engine not available): a capsule (center, radius, height along direction 0=x 1=y 2=z) placed by its transform.
namespace UnityEngine
{
	/// <summary>
	/// Unity's CapsuleCollider has public center, radius, height and direction properties; this
	/// stub exposes none of them, so only code in the same assembly can set the internal fields
	/// below.
	/// </summary>
	public class CapsuleCollider : Collider
	{
		internal Vector3 m_center = Vector3.zero;
		internal float m_radius = 0.5f;
		internal float m_height = 2f;
		internal int m_direction = 1;

		// The capsule in world space: the segment a-b swept by radius r.
		void worldShape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 scale = transform.lossyScale;
			int axis = m_direction < 0 || m_direction > 2 ? 1 : m_direction;
			float across = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (i != axis) across = Mathf.Max(across, Mathf.Abs(scale[i]));
			}
			r = Mathf.Abs(m_radius) * across;
			float half = Mathf.Max(0f, Mathf.Abs(m_height * scale[axis]) * 0.5f - r);
			Vector3 middle = Vector3.Scale(m_center, scale);
			Vector3 along = Vector3.zero;
			along[axis] = half;
			a = fromFrame(middle - along);
			b = fromFrame(middle + along);
		}

		static Vector3 closestOnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			if (len2 <= 0f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		internal override Bounds worldBounds()
		{
			Vector3 a, b;
			float r;
			worldShape(out a, out b, out r);
			Bounds bounds = new Bounds(a, Vector3.one * (2f * r));
			bounds.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
			return bounds;
		}

		internal override Vector3 core(Vector3 toward, out float radius)
		{
			Vector3 a, b;
			worldShape(out a, out b, out radius);
			return closestOnSegment(toward, a, b);
		}

		internal override float distanceTo(Vector3 point)
		{
			Vector3 a, b;
			float r;
			worldShape(out a, out b, out r);
			return Mathf.Max(0f, (point - closestOnSegment(point, a, b)).magnitude - r);
		}

		internal override bool raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 a, b;
			float r;
			worldShape(out a, out b, out r);
			if ((origin - closestOnSegment(origin, a, b)).magnitude <= r) return false;
			// The first entry into the capsule is the first entry into one of its end spheres or
			// into the side of the cylinder between them.
			float best = float.PositiveInfinity;
			float t;
			if (raySphere(origin, direction, a, r, out t) && t < best) best = t;
			if (raySphere(origin, direction, b, r, out t) && t < best) best = t;
			Vector3 ab = b - a;
			float len = ab.magnitude;
			if (len > 0f)
			{
				Vector3 u = ab / len;
				Vector3 m = origin - a;
				Vector3 dp = direction - u * Vector3.Dot(direction, u);
				Vector3 mp = m - u * Vector3.Dot(m, u);
				float qa = Vector3.Dot(dp, dp);
				float qb = 2f * Vector3.Dot(mp, dp);
				float qc = Vector3.Dot(mp, mp) - r * r;
				float disc = qb * qb - 4f * qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					t = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
					float s = Vector3.Dot(m + direction * t, u);
					if (t >= 0f && s >= 0f && s <= len && t < best) best = t;
				}
			}
			if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
			distance = best;
			Vector3 p = origin + direction * best;
			normal = (p - closestOnSegment(p, a, b)).normalized;
			return true;
		}
	}
}
