using System.Collections.Generic;
using UnityEngine;

public class CoreNetUpdaterBehaivour : MonoBehaviour
{
	/// <summary>
	/// Cached after the first lookup, so later calls return this component even if a different name
	/// is passed.
	/// </summary>
	private static CoreNetUpdaterBehaivour _instance;
	private List<NetUpdateHandler> m_Managers = new List<NetUpdateHandler>();

	public CoreNetUpdaterBehaivour ()
	{
	}

	/// <summary>
	/// Reuses the component on an existing GameObject with this name, or else creates one. The
	/// newly created component is returned but not cached, so the next call finds it through
	/// GameObject.Find.
	/// </summary>
	public static CoreNetUpdaterBehaivour getInstance ( string name) {
		if (_instance != null) {
			return _instance;
		}
		
		GameObject obj = GameObject.Find (name);
		if (obj != null) {
			_instance = (CoreNetUpdaterBehaivour)obj.GetComponent (typeof(CoreNetUpdaterBehaivour));
			return _instance;
		}
		
		obj = new GameObject ();
		obj.name = name;
		CoreNetUpdaterBehaivour mba = (CoreNetUpdaterBehaivour)obj.AddComponent (typeof(CoreNetUpdaterBehaivour));
		return mba;
	}

	/// <summary>
	/// Runs every registered callback once per frame in the order they were added. A callback that
	/// is added twice runs twice.
	/// </summary>
	void Update() {
		for (int i=0; i<m_Managers.Count; i++) { 
			m_Managers[i].Invoke(this); 
		}
	}

	public delegate void NetUpdateHandler (CoreNetUpdaterBehaivour updater);

	public void addUpdateCallback(NetUpdateHandler cb) {
			m_Managers.Add (cb);
	}
}
