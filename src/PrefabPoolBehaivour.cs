using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of prefab instances, one list per prefab name. A released object stays active where its
/// owner parked it and is handed out again by the next instancePrefab of the same name, which
/// sends it OnPoolEnable; only when no released one is free is a new instance made.
/// </summary>
public class PrefabPoolBehaivour : MonoBehaviour
{
	private static PrefabPoolBehaivour _instance;

	/// <summary>
	/// The pool of the scene; made on first use when the level holds none, so it goes with the
	/// level like the instances it keeps.
	/// </summary>
	public static PrefabPoolBehaivour instance
	{
		get
		{
			if (!_instance)
			{
				_instance = (PrefabPoolBehaivour)FindObjectOfType(typeof(PrefabPoolBehaivour));
			}
			if (!_instance)
			{
				GameObject poolObj = new GameObject("PrefabPool");
				_instance = poolObj.AddComponent<PrefabPoolBehaivour>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Instances of one prefab: those handed out and those released and free for reuse.
	/// </summary>
	protected class PrefabPool
	{
		public string prefabName;
		public List<GameObject> active = new List<GameObject>();
		public List<GameObject> released = new List<GameObject>();
	}

	protected Dictionary<string, PrefabPool> m_Pools = new Dictionary<string, PrefabPool>();
	protected Dictionary<GameObject, PrefabPool> m_InstancePools = new Dictionary<GameObject, PrefabPool>();

	void Awake()
	{
		if (!_instance)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Uses the default limits GameConstants.MAX_ACTIVE_PREFABS and MAX_ALLOC_PREFABS.
	/// </summary>
	public GameObject instancePrefab(string prefabName)
	{
		return instancePrefab(prefabName, GameConstants.MAX_ACTIVE_PREFABS, GameConstants.MAX_ALLOC_PREFABS);
	}

	/// <summary>
	/// Returns null when maxActive instances of this prefab are out, or when none is free and
	/// maxAlloc instances already exist; callers skip the spawn then.
	/// </summary>
	public GameObject instancePrefab(string prefabName, int maxActive, int maxAlloc)
	{
		PrefabPool pool = getPool(prefabName);
		removeDestroyed(pool);

		if (pool.active.Count >= maxActive)
		{
			return null;
		}

		GameObject obj;
		if (pool.released.Count > 0)
		{
			// The longest released one goes out first, so a just released object gets time to
			// finish what its release started.
			obj = pool.released[0];
			pool.released.RemoveAt(0);
			pool.active.Add(obj);
			// Start does not run again on a reused object; OnPoolEnable stands in for it.
			obj.SendMessage("OnPoolEnable", SendMessageOptions.DontRequireReceiver);
			return obj;
		}

		if (pool.active.Count + pool.released.Count >= maxAlloc)
		{
			return null;
		}

		Object prefab = Resources.Load(prefabName);
		if (prefab == null)
		{
			Debug.LogError("PrefabPoolBehaivour: prefab not found '" + prefabName + "'");
			return null;
		}
		obj = (GameObject)Instantiate(prefab);
		pool.active.Add(obj);
		m_InstancePools[obj] = pool;
		return obj;
	}

	/// <summary>
	/// Marks the object free for reuse. The owner hides and parks it; it is not deactivated. An
	/// object the pool did not make has no pool to go back to and is destroyed.
	/// </summary>
	public void releaseObject(GameObject obj)
	{
		if (!obj)
		{
			return;
		}

		PrefabPool pool;
		if (!m_InstancePools.TryGetValue(obj, out pool))
		{
			Destroy(obj);
			return;
		}

		// Releasing twice keeps one entry, so the object cannot be handed out twice.
		if (pool.released.Contains(obj))
		{
			return;
		}
		pool.active.Remove(obj);
		pool.released.Add(obj);
	}

	/// <summary>
	/// Takes the object out of its pool for good and destroys it.
	/// </summary>
	public void destroyObject(GameObject obj)
	{
		if (!obj)
		{
			return;
		}

		PrefabPool pool;
		if (m_InstancePools.TryGetValue(obj, out pool))
		{
			pool.active.Remove(obj);
			pool.released.Remove(obj);
			m_InstancePools.Remove(obj);
		}
		Destroy(obj);
	}

	/// <summary>
	/// Instances destroyed by their owners (Destroy instead of a release) leave the pool here.
	/// </summary>
	protected void removeDestroyed(PrefabPool pool)
	{
		removeDestroyed(pool.active);
		removeDestroyed(pool.released);
	}

	void removeDestroyed(List<GameObject> list)
	{
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (!list[i])
			{
				m_InstancePools.Remove(list[i]);
				list.RemoveAt(i);
			}
		}
	}

	protected PrefabPool getPool(string prefabName)
	{
		PrefabPool pool;
		if (!m_Pools.TryGetValue(prefabName, out pool))
		{
			pool = new PrefabPool();
			pool.prefabName = prefabName;
			m_Pools[prefabName] = pool;
		}
		return pool;
	}
}
