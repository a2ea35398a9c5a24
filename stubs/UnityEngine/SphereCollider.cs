// Stand-in for UnityEngine.SphereCollider (engine not available): a sphere (center, radius) placed by its transform, radius scaled by the largest scale axis.
namespace UnityEngine
{
	/// <summary>
	/// Unity's SphereCollider also exposes center; only radius is public here.
	/// </summary>
	public class SphereCollider : Collider
	{
		internal Vector3 m_center = Vector3.zero;
		internal float m_radius = 0.5f;

		public float radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		Vector3 worldCenter()
		{
			return fromFrame(Vector3.Scale(m_center, transform.lossyScale));
		}

		float worldRadius()
		{
			return Mathf.Abs(m_radius) * maxComponent(transform.lossyScale);
		}

		internal override Bounds worldBounds()
		{
			return new Bounds(worldCenter(), Vector3.one * (2f * worldRadius()));
		}

		internal override Vector3 core(Vector3 toward, out float radius)
		{
			radius = worldRadius();
			return worldCenter();
		}

		internal override float distanceTo(Vector3 point)
		{
			return Mathf.Max(0f, (point - worldCenter()).magnitude - worldRadius());
		}

		internal override bool raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			normal = Vector3.zero;
			Vector3 c = worldCenter();
			if (!raySphere(origin, direction, c, worldRadius(), out distance) || distance > maxDistance) return false;
			normal = (origin + direction * distance - c).normalized;
			return true;
		}
	}
}
