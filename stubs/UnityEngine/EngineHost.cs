// Host-side API of the engine stand-in (not Unity's): reset, scenes and prefabs the host builds, the frame loop.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// Scripts of the scene in creation order; destroyed ones are dropped at the end of the frame.
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		// While above zero, new GameObjects are prefab assets (a prefab builder is running).
		internal static int s_buildingPrefab;
		// True while RunFrame runs.
		internal static bool s_inFrame;

		static List<string> s_sceneNames = new List<string>();
		static Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
		static Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static List<Action> s_tickers = new List<Action>();
		static List<Object> s_pendingDestroys = new List<Object>();
		static List<KeyValuePair<Object, double>> s_timedDestroys = new List<KeyValuePair<Object, double>>();
		static double s_fixedAccumulator;

		public static bool quitRequested { get; set; }

		public static string resourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		// ---- setup ----

		// Destroys every object at once, clears the loop's state and time, and points
		// persistentDataPath (and PlayerPrefs) at dataPath or a fresh temporary folder.
		// Registered scene and prefab builders are kept.
		public static void Reset(string dataPath = null)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed) mb.engineDestroy();
			}
			foreach (Object o in new List<Object>(Object.s_allObjects.Values)) o.m_destroyed = true;
			Object.s_allObjects.Clear();
			Object.s_nextInstanceId = 0;
			s_behaviours.Clear();
			Coroutine.s_running.Clear();
			MonoBehaviour.s_invokes.Clear();
			Resources.s_loaded.Clear();
			s_tickers.Clear();
			s_pendingDestroys.Clear();
			s_timedDestroys.Clear();
			s_fixedAccumulator = 0;
			Physics.s_contacts.Clear();
			s_buildingPrefab = 0;
			Time.reset();
			Application.s_pendingLevel = null;
			Application.s_loadedLevel = -1;
			Application.s_loadedLevelName = "";
			Application.s_logCallback = null;
			Application.targetFrameRate = -1;
			quitRequested = false;
			if (dataPath == null) dataPath = Directory.CreateTempSubdirectory("engine-").FullName;
			else Directory.CreateDirectory(dataPath);
			Application.s_persistentDataPath = dataPath;
			PlayerPrefs.reload();
			Input.internalReset();
			GUI.internalReset();
			Random.seed = 0;
		}

		// Scenes get their index (Application.loadedLevel) in registration order.
		public static void RegisterScene(string name, Action build)
		{
			if (!s_sceneBuilders.ContainsKey(name)) s_sceneNames.Add(name);
			s_sceneBuilders[name] = build;
		}

		// Resources.Load(path) returns what build makes, as a prefab asset (outside the scene).
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			s_prefabBuilders[path.Replace('\\', '/')] = build;
		}

		internal static GameObject buildPrefab(string path)
		{
			Func<GameObject> build;
			if (!s_prefabBuilders.TryGetValue(path.Replace('\\', '/'), out build)) return null;
			GameObject prefab = null;
			s_buildingPrefab++;
			try
			{
				prefab = build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_buildingPrefab--;
			}
			return prefab;
		}

		public static void AddTicker(Action tick)
		{
			if (tick != null && !s_tickers.Contains(tick)) s_tickers.Add(tick);
		}

		// The live root objects of the scene, in creation order.
		public static List<GameObject> rootObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (Object o in Object.s_allObjects.Values)
			{
				GameObject go = o as GameObject;
				if ((object)go != null && !go.m_isAsset && (object)go.m_transform.m_parent == null) roots.Add(go);
			}
			return roots;
		}

		internal static List<MonoBehaviour> liveBehaviours()
		{
			return s_behaviours.FindAll(mb => !mb.m_destroyed);
		}

		// ---- scenes ----

		// Destroys every root object not kept by DontDestroyOnLoad, builds the scene with its
		// registered builder and sends OnLevelWasLoaded(index).
		public static void LoadScene(string name)
		{
			foreach (GameObject root in rootObjects())
			{
				if (!root.m_dontDestroyOnLoad) destroyNow(root);
			}
			int index = s_sceneNames.IndexOf(name);
			Application.s_loadedLevel = index;
			Application.s_loadedLevelName = name ?? "";
			Time.s_timeSinceLevelLoad = 0;
			Action build;
			if (name != null && s_sceneBuilders.TryGetValue(name, out build))
			{
				try
				{
					build();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			else
			{
				Debug.Log("scene " + name + " has no builder");
			}
			foreach (MonoBehaviour mb in liveBehaviours())
			{
				if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) mb.call(mb.messages.OnLevelWasLoaded, index);
			}
		}

		// ---- destroying ----

		internal static void queueDestroy(Object obj, float delay)
		{
			if (delay > 0f)
			{
				s_timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + delay));
				return;
			}
			if (obj.m_destroyQueued) return;
			obj.m_destroyQueued = true;
			s_pendingDestroys.Add(obj);
		}

		// OnDisable and OnDestroy, then the object (with its children and components) is gone.
		internal static void destroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				List<GameObject> all = new List<GameObject>();
				go.collectSubtree(all);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						if (!c.m_destroyed) c.engineDestroy();
					}
				}
				Transform parent = go.m_transform.m_parent;
				if ((object)parent != null) Transform.removeRef(parent.m_children, go.m_transform);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_components) c.markDestroyed();
					g.markDestroyed();
				}
				return;
			}
			Component comp = obj as Component;
			if ((object)comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				comp.engineDestroy();
				GameObject owner = comp.m_gameObject;
				if ((object)owner != null)
				{
					for (int i = 0; i < owner.m_components.Count; i++)
					{
						if (ReferenceEquals(owner.m_components[i], comp))
						{
							owner.m_components.RemoveAt(i);
							break;
						}
					}
				}
				comp.markDestroyed();
				return;
			}
			obj.markDestroyed();
		}

		static void processDestroys()
		{
			if (s_timedDestroys.Count > 0)
			{
				List<KeyValuePair<Object, double>> due = s_timedDestroys.FindAll(p => Time.s_time >= p.Value - 1e-6);
				s_timedDestroys.RemoveAll(p => Time.s_time >= p.Value - 1e-6 || p.Key.m_destroyed);
				foreach (KeyValuePair<Object, double> p in due) queueDestroy(p.Key, 0f);
			}
			// Destroy callbacks may destroy more; those go in this pass too.
			for (int i = 0; i < s_pendingDestroys.Count; i++) destroyNow(s_pendingDestroys[i]);
			s_pendingDestroys.Clear();
		}

		// ---- the frame ----

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		public static void RunFrame()
		{
			s_inFrame = true;
			try
			{
				runFrame();
			}
			finally
			{
				s_inFrame = false;
			}
		}

		static void runFrame()
		{
			Input.internalBeginFrame();

			// Fixed steps for the scaled time of this frame (one a frame at timeScale 1).
			s_fixedAccumulator += Time.s_timeScale / 30.0;
			for (int steps = 0; Time.s_fixedDeltaTime > 0f && s_fixedAccumulator >= Time.s_fixedDeltaTime - 1e-6 && steps < 10; steps++)
			{
				s_fixedAccumulator -= Time.s_fixedDeltaTime;
				runStarts();
				Time.s_inFixedStep = true;
				forEachLive(mb => mb.messages.FixedUpdate);
				Physics.step(Time.s_fixedDeltaTime);
				Coroutine.resume(Coroutine.WaitFixed);
				Time.s_inFixedStep = false;
			}
			if (s_fixedAccumulator > Time.s_fixedDeltaTime) s_fixedAccumulator = 0;

			runStarts();
			forEachLive(mb => mb.messages.Update);
			Coroutine.resume(Coroutine.WaitFrame);
			MonoBehaviour.runInvokes();
			forEachLive(mb => mb.messages.LateUpdate);
			foreach (Action tick in s_tickers.ToArray())
			{
				try
				{
					tick();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}

			GUI.internalBeginFrame();
			forEachLive(mb => mb.messages.OnGUI);
			GUI.internalEndFrame();
			Coroutine.resume(Coroutine.WaitEndOfFrame);

			processDestroys();
			if (Application.s_pendingLevel != null)
			{
				string level = Application.s_pendingLevel;
				Application.s_pendingLevel = null;
				LoadScene(level);
				processDestroys();
			}
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
			Coroutine.removeFinished();

			Time.advance();
			Input.internalEndFrame();
		}

		// Start for scripts that are enabled on active objects and not started yet (including
		// those that other Starts create).
		static void runStarts()
		{
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour mb = s_behaviours[i];
				if (!mb.m_started && mb.m_live && !mb.m_destroyed) mb.runStart();
			}
		}

		// Calls a message on the enabled, started scripts of active objects that existed when the
		// pass began.
		static void forEachLive(Func<MonoBehaviour, System.Reflection.MethodInfo> message)
		{
			int count = s_behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_behaviours[i];
				if (!mb.m_live || !mb.m_started || mb.m_destroyed) continue;
				System.Reflection.MethodInfo m = message(mb);
				if (m != null) mb.call(m);
			}
		}
	}
}
