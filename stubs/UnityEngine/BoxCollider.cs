// Stand-in for UnityEngine.BoxCollider (engine not available): a box (center, size) scaled, turned and placed by its transform.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		/// <summary>
		/// Unity's BoxCollider exposes this offset as a public center property; this stub has no
		/// such property, so only code in the same assembly can set it.
		/// </summary>
		internal Vector3 m_center = Vector3.zero;
		internal Vector3 m_size = Vector3.one;

		public Vector3 size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		// The box in the collider's frame: its middle and half extents in world units.
		void frameBox(out Vector3 middle, out Vector3 half)
		{
			Vector3 scale = transform.lossyScale;
			middle = Vector3.Scale(m_center, scale);
			half = abs(Vector3.Scale(m_size, scale)) * 0.5f;
		}

		internal override Bounds worldBounds()
		{
			Vector3 middle, half;
			frameBox(out middle, out half);
			Bounds b = new Bounds(fromFrame(middle), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				b.Encapsulate(fromFrame(middle + corner));
			}
			return b;
		}

		internal override float distanceTo(Vector3 point)
		{
			float radius;
			return (point - core(point, out radius)).magnitude;
		}

		internal override Vector3 core(Vector3 toward, out float radius)
		{
			radius = 0f;
			Vector3 middle, half;
			frameBox(out middle, out half);
			return fromFrame(Vector3.Min(Vector3.Max(toFrame(toward), middle - half), middle + half));
		}

		internal override bool raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 middle, half;
			frameBox(out middle, out half);
			Vector3 o = toFrame(origin);
			Vector3 d = Quaternion.Inverse(transform.rotation) * direction;
			Vector3 lo = middle - half, hi = middle + half;
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			int enterAxis = -1;
			float enterSign = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				if (Mathf.Abs(d[axis]) < 1e-12f)
				{
					if (o[axis] < lo[axis] || o[axis] > hi[axis]) return false;
					continue;
				}
				float t1 = (lo[axis] - o[axis]) / d[axis];
				float t2 = (hi[axis] - o[axis]) / d[axis];
				float sign = -1f;
				if (t1 > t2)
				{
					float swap = t1; t1 = t2; t2 = swap;
					sign = 1f;
				}
				if (t1 > tEnter)
				{
					tEnter = t1;
					enterAxis = axis;
					enterSign = sign;
				}
				if (t2 < tExit) tExit = t2;
			}
			if (enterAxis < 0 || tEnter > tExit || tEnter < 0f || tEnter > maxDistance) return false;
			Vector3 local = Vector3.zero;
			local[enterAxis] = enterSign;
			distance = tEnter;
			normal = transform.rotation * local;
			return true;
		}
	}
}
