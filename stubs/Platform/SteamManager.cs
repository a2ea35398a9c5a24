// Stand-in for the Steam startup component (no Steam here): Initialized while one is alive in the scene.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	private static SteamManager s_Instance;

	public static bool Initialized
	{
		get
		{
			return s_Instance != null;
		}
	}

	private void Awake()
	{
		s_Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}
}
