// Stand-in for UnityEngine.GameObject (engine not available): components, active flags, tags, finds, messages, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		// Whether this object's components were last told they are active (Awake/OnEnable delivered).
		internal bool m_activeState;
		// A prefab asset: outside the scene, never updated or found.
		internal bool m_isAsset;
		internal bool m_dontDestroyOnLoad;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_name = name;
			m_isAsset = EngineHost.s_buildingPrefab > 0;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			m_activeState = !m_isAsset;
		}

		public Transform transform { get { return m_transform; } }

		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value ?? "Untagged"; }
		}

		/// <summary>
		/// In this stub a tag that is not defined simply gives false, unlike Unity, which also logs
		/// an error for it.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		/// <summary>
		/// Any int is kept here, unlike Unity, which accepts only layers 0 to 31 and logs an error
		/// for any other value.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		// ---- active flags ----

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset || !m_activeSelf) return false;
				Transform p = m_transform.m_parent;
				return (object)p == null || p.m_gameObject.activeInHierarchy;
			}
		}

		// Delivers Awake/OnEnable or OnDisable to this object and its children where the
		// hierarchy state changed.
		internal void refreshActivation()
		{
			if (m_destroyed) return;
			bool now = activeInHierarchy;
			if (now != m_activeState)
			{
				m_activeState = now;
				Component[] comps = m_components.ToArray();
				foreach (Component c in comps)
				{
					if (c.m_destroyed || !ReferenceEquals(c.m_gameObject, this)) continue;
					if (now) c.engineActivate();
					else c.engineDeactivate();
					if (m_activeState != now) return; // a callback changed the state again
				}
			}
			Transform[] children = m_transform.m_children.ToArray();
			foreach (Transform child in children)
			{
				child.m_gameObject.refreshActivation();
			}
		}

		// ---- Unity 4 shortcuts ----

		public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }

		public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }

		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = findComponentType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: class '" + className + "' not found");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add a component of type " + (componentType == null ? "null" : componentType.FullName));
				return null;
			}
			if (m_destroyed) return null;
			Component c = attach(componentType);
			if (m_activeState) c.engineActivate();
			return c;
		}

		// Creates and attaches a component without waking it.
		internal Component attach(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			// As the engine's serializer does, a serialized list or array of a game class starts empty, not null.
			for (Type t = componentType; t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) && isSerialized(f) && f.GetValue(c) == null)
						f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
				}
			}
			m_components.Add(c);
			if (!m_isAsset && c is MonoBehaviour) EngineHost.s_behaviours.Add((MonoBehaviour)c);
			return c;
		}

		static Dictionary<string, Type> s_typesByName = new Dictionary<string, Type>();

		static Type findComponentType(string className)
		{
			Type found;
			if (s_typesByName.TryGetValue(className, out found)) return found;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
					if (t.FullName == className) { found = t; break; }
					if (t.Name == className && found == null) found = t;
				}
				if (found != null && found.FullName == className) break;
			}
			if (found != null) s_typesByName[className] = found;
			return found;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T) list.Add((T)c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentInChildren(typeof(T)) as T;
		}

		// Depth first, this object first; only objects active in the hierarchy (prefab assets count
		// by their own flags).
		public Component GetComponentInChildren(Type type)
		{
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.m_activeSelf) return null;
			}
			return findInChildren(type);
		}

		Component findInChildren(Type type)
		{
			if (!m_activeSelf) return null;
			Component c = GetComponent(type);
			if ((object)c != null) return c;
			foreach (Transform child in m_transform.m_children)
			{
				c = child.m_gameObject.findInChildren(type);
				if ((object)c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.m_activeSelf) return list.ToArray();
			}
			collectInChildren(list);
			return list.ToArray();
		}

		void collectInChildren<T>(List<T> list) where T : Component
		{
			if (!m_activeSelf) return;
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T) list.Add((T)c);
			}
			foreach (Transform child in m_transform.m_children)
			{
				child.m_gameObject.collectInChildren(list);
			}
		}

		// ---- finding ----

		// A name, or a path of names joined by '/' (a leading '/' means from a root).
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (Object o in s_allObjects.Values)
			{
				GameObject go = o as GameObject;
				if ((object)go == null || go.m_name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.m_transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.m_parent;
					match = (object)t != null && t.m_gameObject.m_name == parts[i];
				}
				if (match && fromRoot && (object)t.m_parent != null) match = false;
				if (match) return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
		/// a UnityException for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (Object o in s_allObjects.Values)
			{
				GameObject go = o as GameObject;
				if ((object)go != null && go.m_tag == tag && go.activeInHierarchy) list.Add(go);
			}
			return list.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			deliver(methodName, null, false, SendMessageOptions.RequireReceiver, 0);
		}

		public void SendMessage(string methodName, object value)
		{
			deliver(methodName, value, true, SendMessageOptions.RequireReceiver, 0);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			deliver(methodName, null, false, options, 0);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			deliver(methodName, value, true, options, 0);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			deliver(methodName, value, true, SendMessageOptions.RequireReceiver, 1);
		}

		// direction: 0 this object, 1 this and its parents.
		internal void deliver(string methodName, object value, bool hasValue, SendMessageOptions options, int direction)
		{
			List<GameObject> targets = new List<GameObject>();
			if (direction == 1)
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent) targets.Add(t.m_gameObject);
			}
			else
			{
				targets.Add(this);
			}
			int received = 0;
			foreach (GameObject go in targets)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_destroyed) continue;
					if (MonoBehaviour.callByName(mb, methodName, value, hasValue, true)) received++;
				}
			}
			if (received == 0 && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal void collectSubtree(List<GameObject> list)
		{
			list.Add(this);
			foreach (Transform child in m_transform.m_children) child.m_gameObject.collectSubtree(list);
		}

		// ---- cloning (Instantiate) ----

		// Clones the hierarchy into the scene: components are created fresh and their fields copied;
		// references into the cloned hierarchy point at the clones. map receives original -> clone.
		internal static GameObject cloneHierarchy(GameObject original, Dictionary<Object, Object> map)
		{
			if (map == null) map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = cloneObject(original, null, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				copyFields(pair.Key, pair.Value, map);
			}
			root.m_name = original.m_name + "(Clone)";
			root.m_transform.m_localPosition = original.m_transform.position;
			root.m_transform.m_localRotation = original.m_transform.rotation;
			root.refreshActivation();
			return root;
		}

		static GameObject cloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.m_name);
			dst.m_activeState = false;
			dst.m_activeSelf = src.m_activeSelf;
			dst.m_tag = src.m_tag;
			dst.layer = src.layer;
			dst.isStatic = src.isStatic;
			dst.hideFlags = src.hideFlags;
			map[src] = dst;
			map[src.m_transform] = dst.m_transform;
			Transform t = dst.m_transform;
			t.m_localPosition = src.m_transform.m_localPosition;
			t.m_localRotation = src.m_transform.m_localRotation;
			t.m_localScale = src.m_transform.m_localScale;
			if ((object)parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			foreach (Component c in src.m_components)
			{
				if (c.m_destroyed || c is Transform) continue;
				Component copy = dst.attach(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_transform.m_children)
			{
				if (!child.m_destroyed) cloneObject(child.m_gameObject, t, map, pairs);
			}
			return dst;
		}
			// Unity copies what it serializes: for the game's classes the public and [SerializeField]
		// fields; for the engine's own components all their fields. Lists and arrays are copied,
		// [Serializable] classes cloned; references into the cloned hierarchy are remapped.
		static void copyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			dst.copyEngineState(src);
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engineType = t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType && !isSerialized(f)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					object v = copyValue(f.GetValue(src), map, 0, engineType);
					f.SetValue(dst, v);
				}
			}
		}

		static bool isSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			Type ft = f.FieldType;
			if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(ft)) return true;
			if (ft.IsArray) return true;
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return true;
			return ft.IsSerializable && !ft.IsAbstract && !ft.IsInterface;
		}

		static object copyValue(object v, Dictionary<Object, Object> map, int depth, bool shallow)
		{
			if (v == null) return null;
			Object uo = v as Object;
			if ((object)uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type vt = v.GetType();
			if (vt.IsValueType || vt == typeof(string) || depth > 7) return v;
			Array arr = v as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				if (arr.Rank == 1)
				{
					for (int i = 0; i < copy.Length; i++) copy.SetValue(copyValue(arr.GetValue(i), map, depth + 1, shallow), i);
				}
				return copy;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object item in src) copy.Add(copyValue(item, map, depth + 1, shallow));
				return copy;
			}
			if (shallow || !vt.IsSerializable || vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return v;
			object clone = Activator.CreateInstance(vt, true);
			for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(clone, copyValue(f.GetValue(v), map, depth + 1, shallow));
				}
			}
			return clone;
		}
	}
}
