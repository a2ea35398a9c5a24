// Stand-in for UnityEngine.MonoBehaviour (engine not available): script messages by reflection, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;

		public bool useGUILayout { get; set; } = true;

		// ---- messages found by reflection, any visibility, cached per type ----

		internal sealed class Messages
		{
			public MethodInfo Awake, Start, Update, FixedUpdate, LateUpdate, OnEnable, OnDisable, OnDestroy,
				OnGUI, OnLevelWasLoaded, OnApplicationQuit, OnApplicationPause;
		}

		static Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
		static Dictionary<Type, Dictionary<string, List<MethodInfo>>> s_methodsByName = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

		internal Messages messages
		{
			get
			{
				Type t = GetType();
				Messages m;
				if (!s_messages.TryGetValue(t, out m))
				{
					m = new Messages();
					m.Awake = findMessage(t, "Awake", 0);
					m.Start = findMessage(t, "Start", 0);
					m.Update = findMessage(t, "Update", 0);
					m.FixedUpdate = findMessage(t, "FixedUpdate", 0);
					m.LateUpdate = findMessage(t, "LateUpdate", 0);
					m.OnEnable = findMessage(t, "OnEnable", 0);
					m.OnDisable = findMessage(t, "OnDisable", 0);
					m.OnDestroy = findMessage(t, "OnDestroy", 0);
					m.OnGUI = findMessage(t, "OnGUI", 0);
					m.OnLevelWasLoaded = findMessage(t, "OnLevelWasLoaded", 1);
					m.OnApplicationQuit = findMessage(t, "OnApplicationQuit", 0);
					m.OnApplicationPause = findMessage(t, "OnApplicationPause", 1);
					s_messages[t] = m;
				}
				return m;
			}
		}

		static MethodInfo findMessage(Type t, string name, int paramCount)
		{
			foreach (MethodInfo m in methodsNamed(t, name))
			{
				if (m.GetParameters().Length == paramCount && !m.ContainsGenericParameters) return m;
			}
			return null;
		}

		// Instance methods of that name with none or one parameter, the most derived first.
		static List<MethodInfo> methodsNamed(Type type, string name)
		{
			Dictionary<string, List<MethodInfo>> byName;
			if (!s_methodsByName.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, List<MethodInfo>>();
				s_methodsByName[type] = byName;
			}
			List<MethodInfo> list;
			if (byName.TryGetValue(name, out list)) return list;
			list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
				}
			}
			byName[name] = list;
			return list;
		}

		// Calls a message method; an exception in it is logged, as the engine does.
		internal object call(MethodInfo method, params object[] args)
		{
			if (method == null) return null;
			try
			{
				return method.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// SendMessage / Invoke: calls the named method with none or one argument. A returned
		// IEnumerator runs as a coroutine. False when the script has no such method.
		internal static bool callByName(MonoBehaviour mb, string methodName, object value, bool hasValue, bool startCoroutine)
		{
			List<MethodInfo> candidates = methodsNamed(mb.GetType(), methodName);
			if (candidates.Count == 0) return false;
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0 && (chosen == null || !hasValue))
				{
					chosen = m;
					args = null;
					if (!hasValue) break;
				}
				else if (ps.Length == 1 && hasValue)
				{
					object converted;
					if (convertArgument(value, ps[0].ParameterType, out converted))
					{
						chosen = m;
						args = new object[] { converted };
						break;
					}
				}
			}
			if (chosen == null)
			{
				Debug.LogError("Failed to call function " + methodName + " of class " + mb.GetType().Name + ": the arguments do not match");
				return true;
			}
			object result = mb.call(chosen, args);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && startCoroutine) mb.startCoroutine(routine, null);
			return true;
		}

		static bool convertArgument(object value, Type type, out object converted)
		{
			converted = value;
			if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
			if (type.IsInstanceOfType(value)) return true;
			try
			{
				if (value is IConvertible && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)))
				{
					converted = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		// ---- life cycle ----

		internal override void engineActivate()
		{
			if (!m_awoken)
			{
				m_awoken = true;
				call(messages.Awake);
			}
			if (!m_destroyed) updateLive();
		}

		internal override void engineDeactivate()
		{
			updateLive();
			StopAllCoroutines();
		}

		internal override void onLiveChanged(bool live)
		{
			call(live ? messages.OnEnable : messages.OnDisable);
		}

		internal override void engineDestroy()
		{
			base.engineDestroy();
			if (m_awoken) call(messages.OnDestroy);
			StopAllCoroutines();
			CancelInvoke();
		}

		// Start runs once, before the first Update of an enabled script on an active object.
		internal void runStart()
		{
			m_started = true;
			IEnumerator routine = call(messages.Start) as IEnumerator;
			if (routine != null && !m_destroyed) startCoroutine(routine, null);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return startCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return startCoroutineByName(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return startCoroutineByName(methodName, value, true);
		}

		Coroutine startCoroutineByName(string methodName, object value, bool hasValue)
		{
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in methodsNamed(GetType(), methodName))
			{
				if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
				ParameterInfo[] ps = m.GetParameters();
				object converted;
				if (ps.Length == 0)
				{
					chosen = m;
					args = null;
					if (!hasValue) break;
				}
				else if (convertArgument(hasValue ? value : null, ps[0].ParameterType, out converted))
				{
					chosen = m;
					args = new object[] { converted };
					if (hasValue) break;
				}
			}
			if (chosen == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = call(chosen, args) as IEnumerator;
			return startCoroutine(routine, methodName);
		}

		// Runs the routine at once up to its first yield.
		internal Coroutine startCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (m_destroyed || (object)m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, methodName);
			Coroutine.s_running.Add(co);
			co.step();
			return co;
		}

		// Only coroutines started by that name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in Coroutine.s_running)
			{
				if (ReferenceEquals(co.m_owner, this) && co.m_methodName == methodName) co.m_done = true;
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Coroutine.s_running)
			{
				if (ReferenceEquals(co.m_owner, this)) co.m_done = true;
			}
		}

		// ---- Invoke ----

		internal sealed class PendingInvoke
		{
			public MonoBehaviour owner;
			public string methodName;
			public double at;
			public bool cancelled;
		}

		internal static List<PendingInvoke> s_invokes = new List<PendingInvoke>();

		public void Invoke(string methodName, float time)
		{
			PendingInvoke p = new PendingInvoke();
			p.owner = this;
			p.methodName = methodName;
			p.at = Time.s_time + time;
			s_invokes.Add(p);
		}

		public void CancelInvoke()
		{
			foreach (PendingInvoke p in s_invokes)
			{
				if (ReferenceEquals(p.owner, this)) p.cancelled = true;
			}
		}

		public void CancelInvoke(string methodName)
		{
			foreach (PendingInvoke p in s_invokes)
			{
				if (ReferenceEquals(p.owner, this) && p.methodName == methodName) p.cancelled = true;
			}
		}

		// Calls the invokes that are due (once a frame, after the coroutines).
		internal static void runInvokes()
		{
			int count = s_invokes.Count;
			for (int i = 0; i < count; i++)
			{
				PendingInvoke p = s_invokes[i];
				if (p.cancelled) continue;
				if (isNull(p.owner))
				{
					p.cancelled = true;
					continue;
				}
				if (Time.s_time < p.at - 1e-6) continue;
				p.cancelled = true;
				if (!callByName(p.owner, p.methodName, null, false, false))
				{
					Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.methodName + " couldn't be called.");
				}
			}
			s_invokes.RemoveAll(p => p.cancelled);
		}
	}
}
