using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using pumpkin.core.events;
using pumpkin.core.net;
using pumpkin.core.resources;
using pumpkin.core.serialization.json;

/// <summary>
/// Manifest downloader component.
/// 
/// Main component for loading, manging and maintaining the manifest.
/// The manifest version cached on device is compared with the version reported by
/// the check url, which contains download information for assets that are required
/// to be updated for the current target device/platform.
/// 
/// Usage:
/// - add to scene as component and configure as required, make sure to setup
/// the check url correctly.
/// - Register for events if needed, main event is MANIFEST_COMPLETE, which is time when
/// the manifest has finished downloading new resources and initialising the new manifest.
/// 
/// From POV of client:
/// 1) On start up, the component reads any existing manifest from the root cache directory.
/// 2) A check is made against the check url, the keys are passed so that the server
/// can make better informed decisions about what version to send you.
/// 3) Downloading of new assets is performed only if the version check informs us of new updates.
/// 4) Once all assets are downloaded and checked, we write out a new json root manifest file and
/// store the files in a directory named after the version.
/// 5) The resource handler is reinitialised with the new files.
/// 6) If no valid manifest is found, the built in offline resources are enabled.
/// 
/// Each manifest file entry is [filename, md5, filesize].
/// </summary>
public class ManifestDownloaderComponent : CoreComponentBehaviour
{				
	/// <summary>
	/// Handler signature for OnManifestEvent; the event carries this component.
	/// </summary>
	public delegate void ManifestProgressEvent( ManifestComponentEvent e );

	public static string SECTION_NAME = "manifest";

	public bool newManifestAvailable = false;
	public ManifestSummaryVO newManifestSummary = null;
	public ManifestSummaryVO currentManifestSummary = null;
	public static ManifestDownloaderComponent instance;
	
	// Additional logic that will try update when on resume after release.
	public bool syncOnResume = false;
	/// <summary>
	/// Seconds. checkForNewManifest skips a sync when fewer than this have passed since the last
	/// CoSyncManifest started; 3600 allows at most one resume-triggered sync per hour.
	/// </summary>
	public float minResumeSyncInterval = 3600;

	public bool autoDownloadAndActivate = true;

	// set this url to service download path
	public string manifestCheckUrl;
	public string manifestUrl;
	public string defaultServiceBaseUrl = "manifest";
	public string defaultServiceMethod = "getManifest";

	public ManifestLocalResourceHandler resourceProvider;

	/// <summary>
	/// Root directory under persistentDataPath. Each version gets a subdirectory named after its
	/// version string, and the root manifest file sits beside those subdirectories.
	/// </summary>
	public string manifestStorageDir = "mdata";
	public string rootManifestName = "manifest.json";
	
	public bool verboseLogging = false;
	public string m_RootManifestStorageDir;
	
	// List of files allowed to delete on cleanup, to prevent accidental wipe of
	// data not downloaded from manifest system, add any other file extensions to this array.
	public string[] allowCleanTypes = new string[] { ".bytes", ".unity3d" }; 
	
	// The current manifest VO that is in use by this session.
	public ManifestVO currentManifest = new ManifestVO();
	
	public string offlineLocalResourceDir = string.Empty;
	protected bool m_IsOffline = false;

	/// <summary>
	/// Seconds passed to WaitForSeconds between file loads and activation steps.
	/// </summary>
	public float fileDownloadYeildTime = 0.0f;
	public bool initialised = false;
	/// <summary>
	/// Running total of the declared manifest sizes of loaded files, not of the bytes actually
	/// read; unloadResource subtracts it again.
	/// </summary>
	public int statTotalLoadedSz = 0;

	protected ManifestSummaryVO m_LastValidManifestSummary = null;
	protected bool m_SummaryInProgress = false;
	
	/// <summary>
	/// Starts at 1970, so the first interval check always passes.
	/// </summary>
	protected DateTime m_LasySyncTime = new DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc);

	public event ManifestProgressEvent OnManifestEvent;

	// manifest hash enabling
	public bool enableHashValidation = true;

	// manifest check time but can be zero.
	public float fastCheckTimeout = 5.0f;

	public string currentManifestVersion
	{
		get
		{
			if (this.currentManifest != null)
			{
				return this.currentManifest.version;
			}

			return null;
		}
	}

	// Shared secret prefix for the overall file hash validation.
	public string sharedSecret = string.Empty;

	/// <summary>
	/// Files whose declared size is above this many bytes are not read during init. A stub with
	/// isLarge set goes into the cache, and loadLargeResourceAsync reads the file later. With
	/// 96000, a 96000-byte file loads at once and a 96001-byte file is deferred.
	/// </summary>
	public int largeAssetSizeTrigger = 96000;

	public void Awake()
	{
		// Cached once here, and every path helper builds on it, so manifestStorageDir must be set
		// before Awake.
		m_RootManifestStorageDir = getRootManifestStorageDir();
	}
	
	/// <summary>
	/// Raises the component start event. Start up a coroutine to probe the current manifest version
	/// and start downloads of any new required resources..
	/// </summary>
	public override IEnumerator OnComponentStart()
	{
		// Without a check url the component stays uninitialised, so checkForNewManifest never acts
		// afterwards.
		if (string.IsNullOrEmpty(this.manifestCheckUrl))
		{
			yield break;
		}

		if (!this.enabled)
		{
			yield break;
		}

		this.initialised = true;
		ManifestDownloaderComponent.instance = this;

		// configure resource providers
		this.releaseResourceProvider();

		pumpkin.core.net.ServiceManager netMgr = pumpkin.core.net.ServiceManager.globalInstance;

		// start get manifest summary in background
		StartCoroutine( this.CoGetManifestSummary() );

		// then block, up-to <fastCheckTimeout> until we have a valid summary
		float startTime = Time.time;

		// Polls once per frame. With fastCheckTimeout at zero the loop never runs, the check below
		// sees the fetch still in progress, and the startup sync is skipped. The fetch keeps
		// running past the timeout, but its result is not used here.
		while( (Time.time - startTime) < fastCheckTimeout ) {
			yield return new WaitForEndOfFrame();
			if( !m_SummaryInProgress && m_LastValidManifestSummary != null ) {
				break;
			}
		}

		// if there's no valid summary, abort.
		if( !m_SummaryInProgress && m_LastValidManifestSummary != null ) {
			// Only a finished, validated summary is passed on, so CoSyncManifest skips its own
			// fetch.
			yield return StartCoroutine( this.CoSyncManifest( autoDownloadAndActivate, 0.0f, m_LastValidManifestSummary ) );
		} else {
			Debug.LogWarning("Manifest summary timeout, aborting");
		}
	}

	/// <summary>
	/// Fetches the version summary. m_LastValidManifestSummary is set only for a valid response. On
	/// any failure the cached or offline manifest is installed instead.
	/// </summary>
	public IEnumerator CoGetManifestSummary()
	{
		// try use cached version from device if possible
		ManifestVO cManifest = this.getLocalCachedManifest();

		string cManifestVersionStr = string.Empty;
		if (cManifest != null)
		{
			cManifestVersionStr = cManifest.version;
		}

		// Set before the first yield, so the poll in OnComponentStart sees the fetch in progress
		// from the first frame.
		m_SummaryInProgress = true;
		m_LastValidManifestSummary = null;
		
		// Reports the platform hash, the build, the cached manifest version (empty when none), the
		// ids and the developer code, so the server can pick a version.
		string absCheckUrl = this.manifestCheckUrl + "?psig=" + this.generatePlatformIdentifier() + "&aid=" + BuildInfoBehaviour.buildName + "&aver=" + BuildInfoBehaviour.buildVersion + "&buildId=" + BuildInfoBehaviour.buildInfo.buildId + "&mver=" + cManifestVersionStr + "&luid=" + UUID.cacheduuid + "&suid=" + (UUID.isLocal ? null : UUID.uuid) + "&dc=" + PlayerPrefs.GetInt("_developer_manifest_code", 0);
		if (this.verboseLogging)
		{
			Debug.Log("CoGetManifestSummary absCheckUrl=" + absCheckUrl);
		}

		WWW fastCheckManifestWWW = new WWW(absCheckUrl);

		yield return fastCheckManifestWWW;

		if(fastCheckManifestWWW.error != null) 
		{
			m_SummaryInProgress = false;
			Debug.LogWarning("Manifest check failed with error: " + fastCheckManifestWWW.error);
			yield return StartCoroutine( this.installDefaultManifest() );
			yield break;
		}
		
		// killSwitch is acted on before validate(), so it applies even to a summary that is then
		// rejected.
		ManifestSummaryVO manifestSummary = ValueObject.fromJson< ManifestSummaryVO >( fastCheckManifestWWW.text );

		// overall killswitch that allows the server to control client behaviour.
		if (manifestSummary != null)
		{
			// kill client
			if (manifestSummary.killSwitch == 0xDEAD666)
			{
				Debug.Log("Kill 1");
				Application.Quit ();
			}
			// send to routlette level
			else if (manifestSummary.killSwitch == 0xDEAD667)
			{
				Debug.Log("Kill 2");
				CoreApplication.instance.loadLevel ("routlette_1");
			}
		}

		// verify and cache
		if(manifestSummary == null || !manifestSummary.validate()) {
			m_SummaryInProgress = false;
			Debug.LogWarning("Manifest download failed, was null or invalid");
			yield return StartCoroutine( this.installDefaultManifest() );
			yield break;
		}

		// record, store previous current.
		currentManifestSummary = manifestSummary;
		// Both are set only after validation; a failed fetch leaves currentManifestSummary at its
		// previous value.
		m_LastValidManifestSummary = manifestSummary;
		m_SummaryInProgress = false;

		// A non-empty genUID from the server replaces the device UUID.
		if (!string.IsNullOrEmpty (m_LastValidManifestSummary.genUID)) {
			Debug.Log ("Set uuid from server: " + m_LastValidManifestSummary.genUID);
			UUID.uuid = m_LastValidManifestSummary.genUID;
		}
	}

	public void OnApplicationPause(bool paused)
	{
		// Resume sync runs only when enabled, and pausing does nothing.
		if (this.syncOnResume == false)
		{
			return;
		}
		if (paused)
		{
			// on pause
			return;
		}
		else
		{
			// on resume
			StopCoroutine("CoOnApplicationPause");
			StartCoroutine(this.CoOnApplicationPause());
		}
		
	}

	private IEnumerator CoOnApplicationPause()
	{
		// wait a moment to make sure any other misc. resume code started.
		yield return new WaitForSeconds(0.5f);

		// check for an update.
		this.checkForNewManifest();
	}
	
	/// <summary>
	/// Does nothing before OnComponentStart has initialised, or within minResumeSyncInterval of the
	/// last sync. Otherwise it syncs without downloading and only sets newManifestAvailable.
	/// </summary>
	public void checkForNewManifest()
	{
		if (this.initialised == false)
		{
			return;
		}

		// Whole seconds since the last sync started.
		int timeDiff = (int)(System.DateTime.UtcNow - m_LasySyncTime).TotalSeconds;
		if (timeDiff < this.minResumeSyncInterval)
		{
			if (this.verboseLogging)
			{
				Debug.Log("ManifestDownloaderComponent:OnApplicationPause Ignore sync timeDiff: " + timeDiff + ", minResumeSyncInterval: " + this.minResumeSyncInterval );
			}
			return;
		}
		
		this.syncManifest( false );
	}

	public void syncManifest( bool downloadAndActivate )
	{
		if (this.verboseLogging)
		{
			Debug.Log("syncManifest " + downloadAndActivate);
		}
		
		// Stops every coroutine on this component, including a running sync, download or large
		// asset load, so that only this sync runs.
		StopAllCoroutines();
		StartCoroutine( CoSyncManifest( downloadAndActivate ) );

	}
	/// <summary>
	/// Syncs the manifest to the server. If there are any new resources available
	/// they are downloaded and enabled across the entire app.
	/// </summary>
	/// <returns>The manifest.</returns>
	/// <param name="downloadAndActivate">If set to <c>true</c> download and activate.</param>
	public virtual IEnumerator CoSyncManifest( bool downloadAndActivate, float minInterval = 0f, ManifestSummaryVO manifestSummary = null )
	{
		// A minInterval of zero or less disables the throttle.
		if( minInterval > 0 ) {
			int timeDiff = (int)(System.DateTime.UtcNow - m_LasySyncTime).TotalSeconds;
			if (timeDiff < minInterval)
			{
				if (this.verboseLogging)
				{
					Debug.LogWarning("CoSyncManifest ignored, enforce minInterval, timeDiff: " + timeDiff + ", minInterval: " + minInterval);
				}
				yield break;
			}
		}
		
		// Stamped before any network work, so a failed or aborted sync still counts toward the
		// interval.
		m_LasySyncTime = System.DateTime.UtcNow;

		newManifestAvailable = false;
		newManifestSummary = null;

		if( manifestSummary == null ) {
			// always get the manifest summary first
			yield return StartCoroutine( this.CoGetManifestSummary() );

			// verify manifest is still valid and sync operation not in progress
			if( m_SummaryInProgress || m_LastValidManifestSummary == null ) {
				// CoGetManifestSummary has already installed a fallback manifest on failure.
				yield break;
			}

			manifestSummary = m_LastValidManifestSummary;
		}

		// if there's a valid manifest and vo version is the same, then there's nothing to do but exit.
		if (this.currentManifest != null && this.currentManifest.version == manifestSummary.version)
		{
			// Same version as the active manifest: nothing is downloaded and no event is raised.
			yield break;
		}

		// Check-only mode keeps a copy of the summary for the caller and leaves the active
		// manifest untouched.
		if (!downloadAndActivate)
		{
			if (this.verboseLogging)
			{
				Debug.Log("New version '" + manifestSummary.version + "' available, no manifest activation, exiting");
			}
			newManifestAvailable = true;
			newManifestSummary = new ManifestSummaryVO();
			newManifestSummary.copyFrom( manifestSummary );
			yield break;
		}
		else
		{
			newManifestAvailable = false;
			newManifestSummary = null;
		}

		// check for disabled
		if (manifestSummary.disabled == true)
		{
			// Disabled installs with enableCurrent false, which drops the cached manifest and
			// falls back to offline resources. Incompatible keeps the cached manifest.
			Debug.LogWarning("Manifest disabled");
			yield return StartCoroutine( this.installDefaultManifest(false) );
			yield break;
		}

		if (!manifestSummary.manifestCompat)
		{
			Debug.LogWarning("Manifest not compatible");
			yield return StartCoroutine( this.installDefaultManifest( true ) );
			yield break;
		}

		manifestUrl = manifestSummary.manifestUrl;

		WWW manifestWWW = new WWW(manifestUrl);

		yield return manifestWWW;

		if(manifestWWW.error != null) 
		{
			Debug.LogWarning("Manifest download failed with error: " + manifestWWW.error);
			yield return StartCoroutine( this.installDefaultManifest() );
			yield break;
		}
		
		ManifestVO manifest = ValueObject.fromJson< ManifestVO >( manifestWWW.text );

		if(manifest == null)
		{
			Debug.LogWarning("Manifest download failed, was null");
			yield return StartCoroutine( this.installDefaultManifest() );
			yield break;
		}

		// The full manifest must carry the same version as the summary that announced it.
		if (manifestSummary.version != manifest.version)
		{
			Debug.LogWarning("Download manifest summary version '" + manifestSummary.version + "' missmath full manifest version '" + manifest.version + "'");
			
			// invalid manifest, exit.
			yield return StartCoroutine( this.installDefaultManifest() );
			yield break;
		}

		// The active version differs, but the root manifest on disk may already hold this version.
		// In that case the cached copy is installed instead of downloading it again.
		ManifestVO cManifest = this.getLocalCachedManifest ();
		if (cManifest != null) {
			if (manifest.version == cManifest.version) {
				Debug.Log ("Manifest '" + manifest.version + "' same, no changes");
				// same manifest, exit
				yield return StartCoroutine( this.installDefaultManifest() );
				yield break;
			}
		}

		// The version string becomes a directory name. A version like "../x" or an absolute path
		// would place files outside the root storage directory, so it is rejected before any
		// directory is created.
		if (!isPathInsideDir(m_RootManifestStorageDir, this.getManifestStorageDir(manifest)))
		{
			Debug.LogWarning("Manifest version '" + manifest.version + "' is not a valid storage directory name");
			yield return StartCoroutine( this.installDefaultManifest() );
			yield break;
		}

		string localStorageDir = this.getCreateManifestStorageDir (manifest);

		// A manifest without files still activates, with an empty file list.
		if ( manifest.files == null )
		{
			manifest.files = new List<string[]>();
		}

		// download each file individually, cache to storage
		for (int i = 0; i < manifest.files.Count; i++)
		{
			// Entry layout is [filename, md5, filesize].
			string filename = manifest.files[i][0];
			string hash = manifest.files[i][1];
			Int32 sz = Int32.Parse( manifest.files[i][2] );

			// Filenames are appended directly, so manifestBaseUrl must end with a separator: "v3/"
			// + "ui/a.bytes" gives "v3/ui/a.bytes".
			string absUrl = manifest.manifestBaseUrl + filename;

			if (this.verboseLogging)
			{
				Debug.Log("DL Manifest file: " + absUrl);
			}

			if(this.verboseLogging) {
				Debug.Log("download: " + absUrl);
			}

			WWW www = new WWW(absUrl);
			yield return www;

			if (www.error != null)
			{
				Debug.LogError("Manifest failed to download '" + absUrl + "' with error: " + www.error);
				yield return StartCoroutine( this.installDefaultManifest( true ) );

				yield break;
			}

			// Md5Sum gives lowercase hex and the comparison is case-sensitive, so manifest hashes
			// must be lowercase. A mismatch aborts the whole update; files already written stay in
			// the version directory.
			string dlHash = Md5Sum(www.bytes);
			if (dlHash != hash && this.enableHashValidation )
			{
				Debug.LogError("File '" + filename + "' validation fail, got " + dlHash + ", expected " + hash );
				yield return StartCoroutine( this.installDefaultManifest( true ) );
				yield break;
			}
			
			// Subpaths are flattened: "ui/icons/a.bytes" is stored as "ui_icons_a.bytes".
			string writeFilename = localStorageDir + "/" + this.getStorageFlatFilenameFromResource( filename );

			// Flattening replaces '/' only, so the resolved path is checked again against the
			// version directory.
			if (!isPathInsideDir(localStorageDir, writeFilename))
			{
				Debug.LogError( "File '" + filename + "' resolves outside the manifest storage directory" );
				yield return StartCoroutine( this.installDefaultManifest( true ) );
				yield break;
			}

			if (this.verboseLogging)
			{
				Debug.Log ("Writing file: " + writeFilename);
			}

			if( !ManifestDownloaderComponent.writeFileBytes( writeFilename, www.bytes ) ) {
				Debug.LogError( "Failed to write file " + writeFilename );
				yield return StartCoroutine( this.installDefaultManifest( true ) );
				yield break;
			}
		}

		// Order matters: a fresh provider first, then the root manifest is written and other
		// versions are removed, then files are read into the provider.
		releaseResourceProvider();
		
		// now the provider is ready, this will load the content as required.
		this.resourceProvider = new ManifestLocalResourceHandler();
		CoreResources.registerResourceProvider( this.resourceProvider );
		
		// give the client a break in processing.
		yield return new WaitForSeconds(this.fileDownloadYeildTime);
		// setManifestActive deletes the other version directories, so from here on the previous
		// content is gone from disk.
		this.setManifestActive (manifest);
		
		yield return new WaitForSeconds( this.fileDownloadYeildTime );
		yield return StartCoroutine( this.initManifestCO( manifest ) );

		if(OnManifestEvent != null) {
			OnManifestEvent( new ManifestComponentEvent(ManifestComponentEvent.INIT_COMPLETE, this) );
		}
		
	}

	/// <summary>
	/// Fallback path: registers a fresh provider, then uses the cached root manifest if
	/// enableCurrent is set and it validates, otherwise the built-in offline resources. It always
	/// raises INIT_COMPLETE.
	/// </summary>
	private IEnumerator installDefaultManifest( bool enableCurrent = true )
	{
		if( this.verboseLogging ) {
			Debug.Log( "installDefaultManifest" );
		}

		releaseResourceProvider();
		
		// now the provider is ready, this will load the content as required.
		this.resourceProvider = new ManifestLocalResourceHandler();
		CoreResources.registerResourceProvider( this.resourceProvider );

		// With enableCurrent false, currentManifest stays null even when a cache exists.
		this.currentManifest = enableCurrent ? this.getLocalCachedManifest() : null;

		if (this.currentManifest != null && this.currentManifest.validate())
		{
			Debug.Log ("Initialse default manifest v:" + this.currentManifest.version);
			yield return StartCoroutine( this.initManifestCO( this.currentManifest ) );
		}
		else
		{
			Debug.Log ("Initialse default offline manifest" );
			this.initManifestLocalOffline( this.loadLocalOfflineManifest() );
		}

		if(OnManifestEvent != null) {
			OnManifestEvent( new ManifestComponentEvent(ManifestComponentEvent.INIT_COMPLETE, this) );
		}
		
	}

	public void OnDestroy()
	{
		this.releaseResourceProvider();

	}

	/// <summary>
	/// Unregisters before dropping the reference, so CoreResources does not keep a provider this
	/// component no longer fills.
	/// </summary>
	private void releaseResourceProvider()
	{
		if (this.resourceProvider != null) {
			CoreResources.unregisterResourceProvider( this.resourceProvider );
			this.resourceProvider = null;
		}
	}

	/// <summary>
	/// Loads the files of an already stored manifest into resourceProvider, which must already be
	/// registered. A read or hash failure purges the stored manifest and falls back.
	/// </summary>
	public IEnumerator initManifestCO( ManifestVO manifest )
	{
		if (manifest == null)
		{
			Debug.LogError( "initManifest() called will null arg" );
			yield break;
		}
		
		string localStorageDir = this.getCreateManifestStorageDir (manifest);
		
		// get the file url from localstorage
		this.resourceProvider.baseManifestFileURL = "file://" + localStorageDir + "/";
		this.resourceProvider.jsonDataCache.Clear();

		// Built as sharedSecret followed by each file hash in manifest order, then compared to
		// fhash as a plain string: secret "s" with hashes "ab" and "cd" gives "sabcd". A mismatch
		// is only logged.
		string currentGlobalHashData = string.Empty + this.sharedSecret;

		// read each file and populate the res handler cache
		for (int i = 0; i < manifest.files.Count; i++)
		{
			string filename = manifest.files[i][0];
			string hash = manifest.files[i][1];
			Int32 sz = Int32.Parse( manifest.files[i][2] );

			currentGlobalHashData += hash;

			string resourceName = filename;
		
			// The resource key is the filename with its trailing ".bytes" removed:
			// "cfg/a.json.bytes" becomes "cfg/a.json".
			if( resourceName.EndsWith(".bytes")) {
				resourceName = resourceName.Substring( 0, resourceName.LastIndexOf(".bytes"));
			}

			// trap large and defer loading
			if( sz > largeAssetSizeTrigger ) {
				// Uses the declared size. Deferred files are neither read nor hash-checked here.
				Debug.Log("large asset '" + resourceName + "'" );

				// create a dummy stub
				ManifestLocalResourceInfo resObj = new ManifestLocalResourceInfo( filename, hash, sz );
				resObj.isLarge = true;
				resourceProvider.jsonDataCache[resourceName] = resObj;
			} else if( filename.EndsWith(".json") || filename.EndsWith(".bytes") ) {

				string readFilename = "file://" + localStorageDir + "/" + this.getStorageFlatFilenameFromResource( filename );
				
				WWW www = new WWW( readFilename );
				
				yield return www;

				if (www.error != null)
				{
					string errorReson = "Local Failed to read local storage resource file '" + readFilename + "'";
					
					// Purged first, so installDefaultManifest finds no cached manifest and goes
					// offline.
					this.pugeCurrentManifest( errorReson );
					yield return StartCoroutine( this.installDefaultManifest() );
					
					yield break;
				}

				string dlHash = Md5Sum(www.bytes);
				if (dlHash != hash && this.enableHashValidation )
				{
					string errorReson = "local cached resourceName '" + resourceName + "' validation fail, got " + dlHash + ", expected " + hash;
					
					this.pugeCurrentManifest( errorReson );
					yield return StartCoroutine( this.installDefaultManifest() );
					
					yield break;
				}

				// store against the stripped name, text for json files, bytes otherwise
				if (filename.EndsWith (".txt.bytes") || filename.EndsWith (".json.bytes") ) {
					// Only ".txt.bytes" and ".json.bytes" are stored as text. Plain ".json" files
					// and other ".bytes" files are stored as raw bytes.
					resourceProvider.jsonDataCache[resourceName] = new ManifestLocalResourceInfo( filename, hash, sz, www.text );
				} 
				else {
					resourceProvider.jsonDataCache[resourceName] = new ManifestLocalResourceInfo( filename, hash, sz, www.bytes );
				}

				this.statTotalLoadedSz += sz;

				// give the client a break in processing.
				yield return new WaitForSeconds( this.fileDownloadYeildTime );
			} 
			else if (filename.EndsWith (".unity3d"))
			{
				string readFilename = "file://" + localStorageDir + "/" + this.getStorageFlatFilenameFromResource( filename );

				if (this.verboseLogging)
				{
					Debug.Log ("Loading manifest bundle " + readFilename);
				}

				WWW www = new WWW( readFilename );

				yield return www;

				if (www.error != null)
				{
					Debug.LogError ("Failed to activate asset bundle: " + filename);
					yield break;
				}

				AssetBundle bundle = www.assetBundle;

				if (bundle) {

					if (this.verboseLogging) {
						Debug.Log ("Add bundle: " + bundle);
					}
					resourceProvider.bundles.Add (bundle);
				} 
				else {
					Debug.LogWarning ("Manifest file " + filename + ", is not a bundle" );
				}

				this.statTotalLoadedSz += sz;

				// give the client a break in processing.
				yield return new WaitForSeconds( this.fileDownloadYeildTime );
			}
		}

		// execute validation checking for fhash
		if( !string.IsNullOrEmpty(this.sharedSecret) && this.currentManifest.fhash != currentGlobalHashData ) {
			Debug.LogWarning( "fhash validation failed, " + this.currentManifest.fhash + ", " + currentGlobalHashData );
		}

	}
	
	/// <summary>
	/// Write the root manifest to disk, and purge any old manifests.
	/// </summary>
	/// <returns><c>true</c>, if manifest active was set, <c>false</c> otherwise.</returns>
	/// <param name="manifest">Manifest.</param>
	public bool setManifestActive( ManifestVO manifest )
	{
		// Clearing offline mode lets a later initManifestLocalOffline switch the provider to
		// offline again.
		m_IsOffline = false;
		
		string manifestJson = pumpkin.core.serialization.json.JSON.encode ( manifest );

		string rootManifestFilename = this.getRootManifestFilename();
		
		Debug.Log( "Writing manifest: " + rootManifestFilename );
		// The root manifest is written before other version directories are removed, so an
		// interruption leaves the new root plus stale directories rather than a root that points
		// at deleted files.
		ManifestDownloaderComponent.writeFileString( rootManifestFilename, manifestJson );

		this.cleanPrevManifest( manifest );
		
		this.currentManifest = manifest;
		this.newManifestSummary = null;

		return true;
	}

	/// <summary>
	/// Deletes the directory of the cached version and the root manifest; afterwards
	/// getLocalCachedManifest returns null.
	/// </summary>
	public void pugeCurrentManifest( string reason )
	{
		Debug.LogError( "pugeCurrentManifest, reason: " + reason );

		this.currentManifest = null;
		
		// remove ALL files on current manifest
		ManifestVO local = this.getLocalCachedManifest();
		
		if (local != null) 
		{
			Debug.Log( "pugeCurrentManifest version: " + local.version );
			this.cleanCurrentManifest(local);
		}

		string rootManifestFilename = this.getRootManifestFilename();
		
		// remove root manifest file
		FileInfo rootFile = new FileInfo( rootManifestFilename );
		
		Debug.Log( "Remove file " + rootFile.FullName );

		try
		{
			rootFile.Delete();
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to delete file '" + rootFile.FullName + "' : " + ex.Message);
		}
	}

	/// <summary>
	/// Remove all local manifest files for the current manifest
	/// </summary>
	/// <returns><c>true</c>, if manifest was cleaned, <c>false</c> otherwise.</returns>
	/// <param name="current">Current.</param>
	protected bool cleanCurrentManifest( ManifestVO current ) 
	{

		Debug.Log ("cleanCurrentManifest" + this.getCreateRootManifestStorageDir ());
		
		DirectoryInfo rootStorageDir = new DirectoryInfo( this.getCreateRootManifestStorageDir() );
		
		// Only directories named exactly as the version are cleaned. Loose files in the root,
		// including the root manifest, are left alone.
		DirectoryInfo[] dirs = rootStorageDir.GetDirectories ();
		
		for (int i = 0; i < dirs.Length; i++)
		{
			if (dirs[i].Name == current.version)
			{
				this.cleanManifestDir (dirs[i]);
			}
		}

		return true;
	}


	/// <summary>
	/// Remove all local manifest files for the ALL manifests except for the provided current 
	/// version.
	/// </summary>
	/// <returns><c>true</c>, if manifest was cleaned, <c>false</c> otherwise.</returns>
	/// <param name="current">Current.</param>
	public bool cleanPrevManifest( ManifestVO current ) 
	{

		Debug.Log ("cleanPrevManifest" + this.getCreateRootManifestStorageDir ());

		DirectoryInfo rootStorageDir = new DirectoryInfo( this.getCreateRootManifestStorageDir() );
		
		// Every other subdirectory is cleaned, whatever created it; only the extension filter in
		// cleanManifestDir keeps other data.
		DirectoryInfo[] dirs = rootStorageDir.GetDirectories ();
		
		for (int i = 0; i < dirs.Length; i++)
		{
			if (dirs[i].Name != current.version)
			{
				this.cleanManifestDir (dirs[i]);
			}
		}

		return true;
	}

	/// <summary>
	/// Deletes files whose extension is in allowCleanTypes (compared case-sensitively). Any other
	/// file keeps the directory. Returns whether a directory delete was attempted.
	/// </summary>
	public bool cleanManifestDir( DirectoryInfo di )
	{
		Debug.Log("cleanPrefManifest" + di.Name);

		bool allowDeleteDir = true;

		FileInfo[] files = di.GetFiles ();
		
		for (Int32 i = 0; i < files.Length; i++) 
		{
			if (Array.IndexOf (this.allowCleanTypes, files [i].Extension) != -1)
			{
				Debug.Log ("Remove file " + files[i].FullName );
				try
				{
					files[i].Delete();
				}
				catch (Exception ex)
				{
					Debug.LogError("Failed to delete file '" + files[i].FullName + "' : " + ex.Message);
				}
			} 
			else 
			{
				Debug.LogWarning("Failed to remove file " + files[i].FullName + ", not allowed");
				// protect the rest of the dir as this is not allow cleanup, we dont
				// want to do data loss so this is a safety play
				allowDeleteDir = false;
			}
		}

		if (allowDeleteDir) {
			Debug.Log ("Remove dir " + di.FullName );
			try
			{
				// Non-recursive: a remaining subdirectory or an undeleted file makes this throw,
				// which is logged.
				di.Delete();
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to delete dir '" + di.FullName + "' : " + ex.Message);
			}
		}
		
		return allowDeleteDir;
	}

	public string getRootManifestStorageDir()
	{
		return Application.persistentDataPath + "/" + this.manifestStorageDir;
	}

	public string getCreateRootManifestStorageDir()
	{
		DirectoryInfo rootStorageDir = new DirectoryInfo( this.m_RootManifestStorageDir );
		
		if( !rootStorageDir.Exists ) {
			rootStorageDir.Create();
		}

		return m_RootManifestStorageDir;
	}

	public string getRootManifestFilename()
	{
		return m_RootManifestStorageDir + "/" + this.rootManifestName;
	}

	public string getManifestStorageDir( ManifestVO manifest )
	{
		return m_RootManifestStorageDir + "/" + manifest.version;
	}

	public string getStorageFlatFilenameFromResource( string filename )
	{
		return filename.Replace("/", "_");
	}

	private static bool isPathInsideDir( string baseDir, string path )
	{
		try
		{
			// The trailing separator stops "/a/mdata2" from passing as inside "/a/mdata". The
			// length check rejects the base itself, and any exception counts as outside.
			string fullBase = Path.GetFullPath( baseDir ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath( path );
			return fullPath.StartsWith( fullBase, StringComparison.Ordinal ) && fullPath.Length > fullBase.Length;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Returns null when the root file is missing, empty or fails to parse.
	/// </summary>
	public ManifestVO getLocalCachedManifest()
	{
		string json = ManifestDownloaderComponent.readFileString(this.getRootManifestFilename());

		ManifestVO vo = null;

		if (!string.IsNullOrEmpty(json))
		{
			vo = new ManifestVO();
			
			try
			{
				ValueObject.copyAttributes (JSON.decode (json, true), vo);
			}
			catch (JSONParserException ex)
			{
				vo = null;
				Debug.LogError ("Failed to parse manifest json, errorIndex: " + ex.errorIndex);
			}
		}
		
		return vo;
	}

	public string getCreateManifestStorageDir( ManifestVO manifest )
	{
		string localStorageDir = this.getManifestStorageDir( manifest );
		
		DirectoryInfo currentStorageDir = new DirectoryInfo( localStorageDir );
		
		if( !currentStorageDir.Exists ) {
			// Create also makes any missing parent directories.
			currentStorageDir.Create();
		}

		return localStorageDir;
	}

	public static bool writeFileBytes( string writeFilename, byte[] bytes )
	{
		FileStream fs = null;
		try
		{
			// FileMode.Create truncates an existing file, so a repeated download overwrites
			// earlier data.
			fs = new FileStream( writeFilename, FileMode.Create);
			fs.Write(bytes, 0, bytes.Length);
			fs.Flush();
		}
		catch (Exception ex)
		{
			Debug.LogError("writeFileBytes '" + writeFilename + "' failed with error: " + ex.Message );
			return false;
		}
		finally
		{
			if (fs != null)
			{
				fs.Close();
			}
		}

		return true;
	}

	public static bool writeFileString( string writeFilename, string input )
	{
		// Exceptions from File.WriteAllText reach the caller; true is returned only after a
		// successful write.
		File.WriteAllText( writeFilename, input );
		return true;
	}

	public static string readFileString( string readFilename )
	{
		FileInfo info = new FileInfo(readFilename);
		if (!info.Exists)
		{
			return null;
		}

		return File.ReadAllText( readFilename );
	}

	public static string Md5Sum( byte[] bytes )
	{
		// Lowercase hex, two digits per byte: 32 characters for MD5.
		MD5CryptoServiceProvider crypto = new MD5CryptoServiceProvider();
		byte[] hashBytes = crypto.ComputeHash( bytes );
		
		string output = string.Empty;

		for ( int i = 0; i < hashBytes.Length; i++ )
		{
			output += System.Convert.ToString( hashBytes[i], 16).PadLeft( 2, '0');
		}

		return output.PadLeft(32, '0');
	}

	/// <summary>
	/// Side effect: replaces resourceProvider with a fresh registered one. Returns null when the
	/// offline manifest is missing or fails to parse.
	/// </summary>
	public ManifestVO loadLocalOfflineManifest ()
	{
		releaseResourceProvider();
		
		// now the provider is ready, this will load the content as required.
		this.resourceProvider = new ManifestLocalResourceHandler();
		CoreResources.registerResourceProvider( this.resourceProvider );
		
		string localOfflineManifestFilename = "offlineManifest.json";
		
		string json = (string)CoreResources.Load(localOfflineManifestFilename, typeof(string) );

		if (json == null)
		{
			Debug.LogError("Failed to load offline manifest '" + localOfflineManifestFilename + "'");
			return null;
		}

		ManifestVO vo = null;
		if (!string.IsNullOrEmpty(json))
		{
			vo = new ManifestVO();
			
			try
			{
				ValueObject.copyAttributes (JSON.decode (json, true), vo);
			}
			catch (JSONParserException ex)
			{
				vo = null;
				Debug.LogError ("Failed to parse manifest json, errorIndex: " + ex.errorIndex);
			}
		}
		
		return vo;
	}

	public void initManifestLocalOffline( ManifestVO manifest )
	{
		if (manifest == null)
		{
			Debug.LogError( "initManifest() called will null arg" );
			return;
		}

		// Already offline: only the flag is reapplied, because the provider may be a fresh
		// instance.
		if( m_IsOffline ) {
			resourceProvider.isOfflineLocal = true;
			return;
		}
		m_IsOffline = true;

		this.currentManifest = null;
		resourceProvider.isOfflineLocal = true;
	}
	
	/// <summary>
	/// This platform identifier is sent with the manifest check. It is built from
	/// the platform, device model, device type and graphics device, hashed with MD5.
	/// </summary>
	/// <returns>The platform identifier.</returns>
	public string generatePlatformIdentifier()
	{
		// Depends only on device properties, so it stays the same across installs on one device
		// and matches between identical devices.
		string platformInfo = Application.platform.ToString() 
			+ SystemInfo.deviceModel.ToString() 
				+ SystemInfo.deviceType.ToString()
				+ SystemInfo.graphicsDeviceID.ToString();

		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

		byte[] bytes = encoding.GetBytes(platformInfo);

		return Md5Sum(bytes);

	}

	/// <summary>
	/// Returns false for unknown names or when no manifest is active. Otherwise the callback runs
	/// later, but is never called if the read or hash check fails.
	/// </summary>
	public bool loadLargeResourceAsync( string resourceName, Action<ManifestLocalResourceInfo> callback )
	{
		if( !resourceProvider.jsonDataCache.ContainsKey( resourceName ) ) {
			return false;
		}
		if( currentManifest == null ) {
			return false;
		}

		// kick off asset loading
		StartCoroutine( CoLoadLargeAsset( resourceProvider.jsonDataCache[resourceName], callback ) );

		return true;
	}

	private IEnumerator CoLoadLargeAsset( ManifestLocalResourceInfo res, Action<ManifestLocalResourceInfo> callback )
	{
		// if we have a valid loaded stream, hand back immediately.
		if( res.loaded ) {
			callback( res );
			yield break;
		}

		string filename = res.filename;
		string hash = res.hash;
		Int32 sz = res.sz;

		// load file from disk and update record.
		string localStorageDir = this.getCreateManifestStorageDir (currentManifest);

		string readFilename = "file://" + localStorageDir + "/" + this.getStorageFlatFilenameFromResource( filename );
		
		WWW www = new WWW( readFilename );
		
		yield return www;
		
		// break if we're valid
		if( res.loaded ) {
			callback( res );
			yield break;
		}

		if (www.error != null)
		{
			string errorReson = "Local Failed to read local storage resource file '" + readFilename + "'";
			
			this.pugeCurrentManifest( errorReson );
			yield return StartCoroutine( this.installDefaultManifest() );
			
			yield break;
		}
		
		string resourceName = filename;
		
		if( resourceName.EndsWith(".bytes")) {
			resourceName = resourceName.Substring( 0, resourceName.LastIndexOf(".bytes"));
		}
		
		string dlHash = Md5Sum(www.bytes);
		if (dlHash != hash && this.enableHashValidation )
		{
			string errorReson = "local cached resourceName '" + resourceName + "' validation fail, got " + dlHash + ", expected " + hash;
			this.pugeCurrentManifest( errorReson );
			yield return StartCoroutine( this.installDefaultManifest() );
			yield break;
		}
		
		// text for json files, bytes otherwise
		if (filename.EndsWith (".txt.bytes") || filename.EndsWith (".json.bytes") ) {
			res.data = www.text;
		} 
		else {
			res.data = www.bytes;
		}
		res.loaded = true;

		// Counted once per load; unloadResource subtracts it when the data is released.
		this.statTotalLoadedSz += sz;

		callback( res );
		yield break;
	}
}
