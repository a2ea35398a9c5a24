// Stand-in for UnityEngine.Rigidbody (engine not available): keeps its motion state; forces change velocity at once, and Physics' fixed step moves the body.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		internal Vector3 m_velocity = Vector3.zero;
		internal Vector3 m_angularVelocity = Vector3.zero;
		internal float m_mass = 1f;
		internal float m_drag;
		internal bool m_isKinematic;
		internal RigidbodyConstraints m_constraints = RigidbodyConstraints.None;

		public Vector3 velocity
		{
			get { return m_velocity; }
			set { m_velocity = value; }
		}

		public float drag
		{
			get { return m_drag; }
			set { m_drag = value; }
		}

		public bool isKinematic
		{
			get { return m_isKinematic; }
			set { m_isKinematic = value; }
		}

		public RigidbodyConstraints constraints
		{
			get { return m_constraints; }
			set { m_constraints = value; }
		}

		// The velocity change a force makes over one fixed step, by mode. Kinematic bodies ignore
		// forces, and frozen position axes do not change.
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_isKinematic) return;
			m_velocity += freeze(velocityChange(force, mode), RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
		}

		// A torque in the body's own axes, as ForceMode.Force (the inertia taken as the mass).
		public void AddRelativeTorque(Vector3 torque)
		{
			if (m_isKinematic) return;
			Vector3 worldTorque = transform.rotation * torque;
			m_angularVelocity += freeze(velocityChange(worldTorque, ForceMode.Force), RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
		}

		Vector3 velocityChange(Vector3 force, ForceMode mode)
		{
			float massScale = m_mass > 0f ? 1f / m_mass : 0f;
			switch (mode)
			{
				case ForceMode.Force: return force * (Time.fixedDeltaTime * massScale);
				case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
				case ForceMode.Impulse: return force * massScale;
				default: return force;
			}
		}

		Vector3 freeze(Vector3 change, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z)
		{
			if ((m_constraints & x) != 0) change.x = 0f;
			if ((m_constraints & y) != 0) change.y = 0f;
			if ((m_constraints & z) != 0) change.z = 0f;
			return change;
		}
	}
}
