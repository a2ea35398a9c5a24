// Stand-in for UnityEngine.Component (engine not available): a part of a GameObject, with its shortcuts and messages.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return (object)m_gameObject == null ? null : m_gameObject.m_transform; } }

		internal override string getName() { return (object)m_gameObject == null ? m_name : m_gameObject.m_name; }

		internal override void setName(string value)
		{
			if ((object)m_gameObject == null) m_name = value;
			else m_gameObject.m_name = value;
		}

		public string tag
		{
			get { return (object)m_gameObject == null ? null : m_gameObject.tag; }
			set { if ((object)m_gameObject != null) m_gameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return (object)m_gameObject != null && m_gameObject.CompareTag(tag);
		}

		// ---- Unity 4 shortcuts ----

		public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }

		public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }

		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }

		public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }

		// ---- components of the same GameObject ----

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			return (object)m_gameObject == null ? null : m_gameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (object)m_gameObject == null ? null : m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return (object)m_gameObject == null ? new T[0] : m_gameObject.GetComponentsInChildren<T>();
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			if ((object)m_gameObject != null) m_gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			if ((object)m_gameObject != null) m_gameObject.SendMessage(methodName, options);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			if ((object)m_gameObject != null) m_gameObject.SendMessageUpwards(methodName, value);
		}

		// ---- engine hooks ----

		// The GameObject became active in the hierarchy (or the component was added to an active one).
		internal virtual void engineActivate()
		{
		}

		// The GameObject stopped being active in the hierarchy.
		internal virtual void engineDeactivate()
		{
		}

		// The component is being destroyed (before it is marked gone).
		internal virtual void engineDestroy()
		{
		}

		// Instantiate: copies engine-held state (enabled flags) from the original.
		internal virtual void copyEngineState(Component original)
		{
		}
	}
}
