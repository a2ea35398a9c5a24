using pumpkin.buildManager;
using UnityEngine;

/// <summary>
/// Loads the RuntimeBuildInfo asset "activeBuildInfo" from Resources and exposes its name, version
/// and key-values. getBuildInfo reloads the asset on every call and overwrites the static cache.
/// When the asset is missing, it returns a fresh instance named "default" and leaves the cache
/// null. buildName and buildVersion load the asset only while the cache is null, and
/// clearSettingsCache resets it. The buildInfo property and the key helpers always go through
/// getBuildInfo.
/// </summary>
public class BuildInfoBehaviour : MonoBehaviour
{
	private static RuntimeBuildInfo g_BuildInfo;

	public static RuntimeBuildInfo getBuildInfo()
	{
		// Overwrites the cache even when it is already set; a missing asset sets it back to null.
		g_BuildInfo = Resources.Load("activeBuildInfo", typeof(RuntimeBuildInfo)) as RuntimeBuildInfo;
		if (g_BuildInfo != null)
		{
			return g_BuildInfo;
		}
		// The default instance is not stored, so every call made while the asset is missing
		// returns a new object.
		RuntimeBuildInfo runtimeBuildInfo = ScriptableObject.CreateInstance(typeof(RuntimeBuildInfo)) as RuntimeBuildInfo;
		runtimeBuildInfo.buildName = "default";
		return runtimeBuildInfo;
	}

	public static RuntimeBuildInfo buildInfo
	{
		get
		{
			return getBuildInfo();
		}
	}

	public static string buildName
	{
		get
		{
			if (g_BuildInfo == null)
			{
				g_BuildInfo = getBuildInfo();
			}
			return g_BuildInfo.buildName;
		}
	}

	public static string buildVersion
	{
		get
		{
			if (g_BuildInfo == null)
			{
				g_BuildInfo = getBuildInfo();
			}
			return g_BuildInfo.version;
		}
	}

	public static void clearSettingsCache()
	{
		g_BuildInfo = null;
	}

	public static bool exists(string key)
	{
		return getBuildInfo().keyValues.keyExists(key);
	}

	public static bool equals(string key, string val)
	{
		return getBuildInfo().keyValues.getString(key) == val;
	}

	public static void setString(string key, string val)
	{
		getBuildInfo().keyValues.setString(key, val);
	}
}
