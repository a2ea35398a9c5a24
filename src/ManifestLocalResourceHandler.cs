/*
 * Serves downloaded manifest content to the resource system. Each manifest file is kept as a
 * ManifestLocalResourceInfo keyed by resource name, and lookups check the loaded asset bundles
 * first, then that cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using pumpkin.core.resources;

public class ManifestLocalResourceInfo
{
	public bool isLarge;
	public string filename;
	public string hash;
	public Int32 sz;
	public bool loaded;
	public object data;

	/// <summary>
	/// Stub form for deferred large assets: data stays empty and loaded starts false until the data
	/// is filled in.
	/// </summary>
	public ManifestLocalResourceInfo( string filename, string hash, Int32 sz )
	{
		this.filename = filename;
		this.hash = hash;
		this.sz = sz;
		this.loaded = false;
	}

	public ManifestLocalResourceInfo( string filename, string hash, Int32 sz, object data )
	{
		this.filename = filename;
		this.hash = hash;
		this.sz = sz;
		this.data = data;
		this.loaded = true;
	}
}

public class ManifestLocalResourceHandler : ICoreResourceProvider {

	public bool isOfflineLocal;
	public Dictionary<string, ManifestLocalResourceInfo> jsonDataCache = new Dictionary<string, ManifestLocalResourceInfo>();
	public List<AssetBundle> bundles = new List<AssetBundle>();
	public string baseManifestFileURL;

	public ManifestLocalResourceHandler() {

	}
	

	public bool hasResource( string resourceName, Type ofType = null ) {

		for (Int32 i = 0; i < this.bundles.Count; i++) {
			if( this.bundles[i].Contains( resourceName ) ) {
				return true;
			}
		}

		if( this.jsonDataCache.ContainsKey( resourceName ) ) {
			return true;
		}

		return false;

	}

	/// <summary>
	/// Bundles are searched in list order before the cache, so a name found in both resolves to the
	/// bundle asset. A cached stub that was never loaded returns null.
	/// </summary>
	public object loadResource( string resourceName, Type ofType = null ) {
		for (Int32 i = 0; i < this.bundles.Count; i++)
		{
			if (this.bundles[i].Contains(resourceName))
			{
				return this.bundles[i].Load(resourceName);
			}
		}

		if( this.jsonDataCache.ContainsKey( resourceName ) ) {
			ManifestLocalResourceInfo res = this.jsonDataCache[resourceName];

			return res.data;
		}

		return null;
	}

	public bool unloadResource( string resourceName, object resObject ) {
		if( this.jsonDataCache.ContainsKey( resourceName ) ) {
			ManifestLocalResourceInfo res = this.jsonDataCache[resourceName];

			// Only a loaded entry subtracts its sz, so a second unload has no effect. The entry
			// itself stays in the cache.
			if( res.loaded ) {
				res.data = null;
				res.loaded = false;
				ManifestDownloaderComponent.instance.statTotalLoadedSz -= res.sz;
			}
		}

		// allow
		return true;
	}
}
