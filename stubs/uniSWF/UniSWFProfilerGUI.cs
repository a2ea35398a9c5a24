// Stand-in for the UI library's profiler overlay (UI library not available): nothing is measured or shown.
using UnityEngine;

public class UniSWFProfilerGUI : MonoBehaviour
{
	static UniSWFProfilerGUI s_Instance;

	public static UniSWFProfilerGUI instance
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

	/// <summary>Would draw the profiler's IMGUI; there is nothing to show.</summary>
	public void doGui()
	{
	}
}
