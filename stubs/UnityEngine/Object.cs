// Stand-in for UnityEngine.Object (engine not available): identity, Unity's null semantics, Destroy, Instantiate, finds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal static int s_nextInstanceId;
		// Every live object by instance id, in creation order (for finds).
		internal static SortedDictionary<int, Object> s_allObjects = new SortedDictionary<int, Object>();

		internal int m_instanceId;
		internal string m_name = "";
		internal bool m_destroyed;
		internal bool m_destroyQueued;

		public Object()
		{
			m_instanceId = ++s_nextInstanceId;
			s_allObjects[m_instanceId] = this;
		}

		public string name
		{
			get { return getName(); }
			set { setName(value); }
		}

		internal virtual string getName() { return m_name; }
		internal virtual void setName(string value) { m_name = value; }

		public HideFlags hideFlags { get; set; }

		// A destroyed object counts as null.
		internal static bool isNull(Object o)
		{
			return (object)o == null || o.m_destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = isNull(x), yNull = isNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !isNull(exists);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && (object)o == null) return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_instanceId;
		}

		public override string ToString()
		{
			if (m_destroyed) return "null";
			return name + " (" + GetType().FullName + ")";
		}

		// Marks the object gone: it compares equal to null from now on.
		internal void markDestroyed()
		{
			m_destroyed = true;
			s_allObjects.Remove(m_instanceId);
		}

		// ---- destroying ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (isNull(obj)) return;
			EngineHost.queueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (isNull(target)) return;
			GameObject go = target as GameObject;
			// The flag goes on the target's own game object, with no check that it is a root,
			// unlike Unity, which warns that DontDestroyOnLoad only works for root GameObjects or
			// components on them.
			if ((object)go == null && target is Component) go = ((Component)target).m_gameObject;
			if ((object)go != null) go.m_dontDestroyOnLoad = true;
		}

		// ---- instantiating ----

		public static Object Instantiate(Object original)
		{
			if (isNull(original))
			{
				Debug.LogError("The Object you want to instantiate is null.");
				return null;
			}
			GameObject go = original as GameObject;
			if ((object)go != null) return GameObject.cloneHierarchy(go, null);
			Component comp = original as Component;
			if ((object)comp != null)
			{
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				GameObject.cloneHierarchy(comp.m_gameObject, map);
				Object match;
				return map.TryGetValue(comp, out match) ? match : null;
			}
			// Other objects are copied field by field, so arrays and referenced objects stay
			// shared with the original, unlike Unity, whose Instantiate gives an independent copy
			// of the object's data.
			Object copy = (Object)original.MemberwiseClone();
			copy.m_instanceId = ++s_nextInstanceId;
			copy.m_destroyQueued = false;
			copy.m_name = original.m_name + "(Clone)";
			s_allObjects[copy.m_instanceId] = copy;
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		// ---- finding ----

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = findAll(type, false, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		// The array's element type is the asked type, so callers can cast it to T[].
		public static Object[] FindObjectsOfType(Type type)
		{
			return toArray(findAll(type, false, false), type);
		}

		internal static Object[] toArray(List<Object> found, Type type)
		{
			Type elementType = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Object[] result = (Object[])Array.CreateInstance(elementType, found.Count);
			for (int i = 0; i < found.Count; i++) result[i] = found[i];
			return result;
		}

		// Live objects of a type. Unless includeAll, only scene objects on active game objects
		// (no prefab assets, nothing inactive). firstOnly stops at the first one.
		internal static List<Object> findAll(Type type, bool includeAll, bool firstOnly)
		{
			List<Object> result = new List<Object>();
			if (type == null) return result;
			foreach (Object o in s_allObjects.Values)
			{
				if (o.m_destroyed || !type.IsInstanceOfType(o)) continue;
				if (!includeAll)
				{
					GameObject go = o as GameObject;
					if ((object)go == null && o is Component) go = ((Component)o).m_gameObject;
					if ((object)go == null)
					{
						if (o is Component) continue;
					}
					else if (!go.activeInHierarchy) continue;
				}
				result.Add(o);
				if (firstOnly) break;
			}
			return result;
		}
	}
}
