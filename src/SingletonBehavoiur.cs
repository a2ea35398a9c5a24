/*
 * Keeps one live object per GameObject name across scene loads: in Awake the first object of a
 * name marks itself active and survives loading, and any later one with that name destroys its own
 * GameObject.
 */
using UnityEngine;


public class SingletonBehavoiur : MonoBehaviour 
{
	public	bool isActiveInstance = false;
	// Use this for initialization
	void Awake () 
	{
		SingletonBehavoiur existInstance = null;
		
		foreach(var behObj in FindObjectsOfType(typeof(SingletonBehavoiur)))
		{
			SingletonBehavoiur beh = behObj as SingletonBehavoiur;
			
			if(beh.name == name && beh.isActiveInstance)
			{
				existInstance = beh;
			}
		}

		if (existInstance == null)
		{
			// mark this instance as new singleton
			isActiveInstance = true;

			DontDestroyOnLoad(gameObject);
		}
		else if (existInstance != this)
		{
			Destroy(gameObject);
		}
	}
}
