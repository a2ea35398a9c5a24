using pumpkin.buildManager;
using UnityEngine;

/// <summary>
/// ScriptableObject holding a build's name, id, version, flags and key-value settings.
/// </summary>
public class RuntimeBuildInfo : ScriptableObject
{
	public string buildName;

	public int buildId;

	public string buildGUID;

	public string version;

	public string allowDomains;

	public bool isDevelopmentBuild;

	public BuildKeyValueObject keyValues;

	public string getKeyValue(string name)
	{
		// Returns null for a missing key, as the one-argument getString defaults to null.
		return keyValues.getString(name);
	}
}
