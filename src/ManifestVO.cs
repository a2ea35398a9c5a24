/*
 * Value objects for the full manifest and for the lighter summary returned by the version check.
 * Their fields are filled from JSON attributes.
 */
using System;
using System.Collections.Generic;

using pumpkin.core.net;

// manifest version object
public class ManifestVO : ValueObject
{
	public string version;
	public string manifestBaseUrl;
	public string fhash;
	/// <summary>
	/// Each entry is [filename, md5 hex, size as decimal text].
	/// </summary>
	public List<string[]> files;

	public bool enableiAd;
	public Int32 iAdMinPlayTime;

	public string forceUpdateMsg;
	public string forceUpdateUrl;
}

// manifest initial check
public class ManifestSummaryVO : ValueObject
{	
	public string version;
	public string manifestUrl;
	public bool disabled;
	public bool newAppVersionAvailable;
	public string newAppVersionDownloadUrl; 
	public string genUID;
	public Int32 killSwitch;

	public string forceUpdateMsg;
	public string forceUpdateUrl;

	// compat with this build
	public bool manifestCompat = true;
}
