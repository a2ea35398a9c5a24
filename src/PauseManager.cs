/*
 * Holds global pause flags for coroutines. A coroutine yields waitPaused to wait at least one
 * frame and then keep waiting while g_GamePaused is set. g_CanPause is true only while such a
 * caller is suspended. Awake clears every flag through reset.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using pumpkin.events;
using pumpkin.text;

public class PauseManager : MonoBehaviour
{
	public static bool g_GamePaused;
	public static bool g_CanPause;

	public static bool enableGamePause = true;

	private static WaitForFixedUpdate g_WaitForFixedUpdateYield;

	public static void reset()
	{
		g_GamePaused = false;
		g_CanPause = false;
		g_WaitForFixedUpdateYield = null;
	}
	public void Awake()
	{
		reset();
	}

	public static IEnumerator waitPaused()
	{
		if (g_WaitForFixedUpdateYield == null)
		{
			g_WaitForFixedUpdateYield = new WaitForFixedUpdate();
		}

		// The flag is raised across the yield and lowered after it, so it is true only between
		// frames while a caller waits.
		g_CanPause = true;
		yield return null;						
		g_CanPause = false;

		while (g_GamePaused)
		{
			g_CanPause = true;
			yield return null;						
			g_CanPause = false;
		}
	}
}
