// Stand-in for UnityEngine.Transform (engine not available): the hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform()
		{
		}

		// ---- local ----

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value.Normalized(); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		// ---- world ----

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// The scales multiplied up the hierarchy (rotations ignored).
		public Vector3 lossyScale
		{
			get { return (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			for (Transform t = this; (object)t != null; t = t.m_parent)
			{
				position = t.m_localPosition + t.m_localRotation * Vector3.Scale(t.m_localScale, position);
			}
			return position;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			List<Transform> chain = new List<Transform>();
			for (Transform t = this; (object)t != null; t = t.m_parent) chain.Add(t);
			for (int i = chain.Count - 1; i >= 0; i--)
			{
				Transform t = chain[i];
				Vector3 p = Quaternion.Inverse(t.m_localRotation) * (position - t.m_localPosition);
				position = new Vector3(divide(p.x, t.m_localScale.x), divide(p.y, t.m_localScale.y), divide(p.z, t.m_localScale.z));
			}
			return position;
		}

		static float divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		// ---- hierarchy ----

		// Setting it keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_parent)) return;
			if ((object)parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("Cannot make '" + name + "' a child of its own descendant '" + parent.name + "'");
				return;
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			if ((object)m_parent != null) removeRef(m_parent.m_children, this);
			m_parent = parent;
			if ((object)parent != null) parent.m_children.Add(this);
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = (object)parent == null ? Vector3.one : parent.lossyScale;
				m_localScale = new Vector3(divide(worldScale.x, ps.x), divide(worldScale.y, ps.y), divide(worldScale.z, ps.z));
			}
			if ((object)m_gameObject != null) m_gameObject.refreshActivation();
		}

		internal static void removeRef(List<Transform> list, Transform item)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (ReferenceEquals(list[i], item))
				{
					list.RemoveAt(i);
					return;
				}
			}
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException in this stub,
			// unlike Unity, which throws UnityException.
			return m_children[index];
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t.m_parent)
			{
				if (ReferenceEquals(t, parent)) return true;
			}
			return false;
		}

		// A child by name, or a path of child names joined by '/'; inactive children count.
		public Transform Find(string name)
		{
			// A null name gives null in this stub, unlike Unity, which throws
			// ArgumentNullException.
			if (name == null) return null;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_children)
				{
					if (child.m_gameObject.m_name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}

		// Unity 4's older name for Find.
		public Transform FindChild(string name)
		{
			return Find(name);
		}

		// Over a copy of the children, so the loop may reparent or destroy them.
		public IEnumerator GetEnumerator()
		{
			// Unity's own enumerator reads the live child list by index instead, so there a loop
			// that reparents or destroys children can skip some.
			return m_children.ToArray().GetEnumerator();
		}
	}
}
