// Stand-in for the UI library's gesture component (UI library not available): holds the object gestures act on; no gestures are read.
using UnityEngine;

public class UniSWFGesturesBehaviour : MonoBehaviour
{
	static UniSWFGesturesBehaviour s_Instance;

	public GameObject targetObject;

	public static UniSWFGesturesBehaviour instance
	{
		get { return s_Instance; }
	}

	public void Awake()
	{
		s_Instance = this;
	}

	public void OnDestroy()
	{
		if (s_Instance == this) s_Instance = null;
	}
}
