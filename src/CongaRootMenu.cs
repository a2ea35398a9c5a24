/*
 * Menu-scene controller: Awake brings the loading screen forward and starts hiding it, and
 * OnAppReady marks the component initialised. OnAppReady also sends a once-per-process device and
 * build analytics event, applies render quality and enables sound and push. It starts a manifest
 * sync when a newer manifest summary is known, then opens either the map or the main menu. After
 * that, Update reports a coin event whenever the player's coins differ from the last reported
 * value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using pumpkin.swf;
using Analytics = pumpkin.analytics.Analytics;
using Tweener = pumpkin.tweener.Tweener;

public class CongaRootMenu : MonoBehaviour
{
		/// <summary>
		/// Static, so it keeps its value across reloads of this scene within the same run; the init
		/// event and the first state report happen once per process.
		/// </summary>
		public static bool m_initTrack;
		/// <summary>
		/// Stays false until OnAppReady runs, and Update does nothing before then.
		/// </summary>
		public bool initialised;
	
		private void Awake ()
		{
				if (LoadingScreenComponent.instance) {
						LoadingScreenComponent.instance.handleLevelChangeAwake ();
				}
				LoadingScreenComponent.instance.forceLoadingScreenTop ();
				LoadingScreenComponent.instance.hideLoadingScreenModal (1);
		}

		private void OnAppReady ()
		{
				initialised = true;
		
				// The flag is checked and set before tracking, so a later menu load in the same
				// run skips both the init event and this first state report.
				if (!m_initTrack) {
						m_initTrack = true;
						Analytics.track (GameConstants.TRACK_INIT, Tweener.Hash (
						"buildVersion", BuildInfoBehaviour.buildVersion,
						"buildName", BuildInfoBehaviour.buildName,
						"buildId", BuildInfoBehaviour.buildInfo.buildId,
						"lang", Application.systemLanguage.ToString (),
						"unityVersion", Application.unityVersion,
						"platform", Application.platform.ToString (),
						"deviceModel", SystemInfo.deviceModel.ToString (),
						"deviceType", SystemInfo.deviceType.ToString (),
						"deviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier.ToString (),
						"graphicsDeviceID", SystemInfo.graphicsDeviceID.ToString (),
						"graphicsDeviceName", SystemInfo.graphicsDeviceName.ToString (),
						"graphicsDeviceVendor", SystemInfo.graphicsDeviceVendor.ToString (),
						"graphicsDeviceVendorID", SystemInfo.graphicsDeviceVendorID.ToString (),
						"graphicsDeviceVersion", SystemInfo.graphicsDeviceVersion.ToString (),
						"graphicsMemorySize", SystemInfo.graphicsMemorySize.ToString (),
						"graphicsPixelFillrate", SystemInfo.graphicsPixelFillrate.ToString (),
						"graphicsShaderLevel", SystemInfo.graphicsShaderLevel.ToString (),
						"maxTextureSize", SystemInfo.maxTextureSize.ToString (),
						"npotSupport", SystemInfo.npotSupport.ToString (),
						"operatingSystem", SystemInfo.operatingSystem.ToString (),
						"processorCount", SystemInfo.processorCount.ToString (),
						"processorType", SystemInfo.processorType.ToString (),
						"supportedRenderTargetCount", SystemInfo.supportedRenderTargetCount.ToString (),
						"supports3DTextures", SystemInfo.supports3DTextures.ToString (),
						"supportsAccelerometer", SystemInfo.supportsAccelerometer.ToString (),
						"supportsComputeShaders", SystemInfo.supportsComputeShaders.ToString (),
						"supportsGyroscope", SystemInfo.supportsGyroscope.ToString (),
						"supportsImageEffects", SystemInfo.supportsImageEffects.ToString (),
						"supportsInstancing", SystemInfo.supportsInstancing.ToString (),
						"supportsLocationService", SystemInfo.supportsLocationService.ToString (),
						"supportsRenderTextures", SystemInfo.supportsRenderTextures.ToString (),
						"supportsRenderToCubemap", SystemInfo.supportsRenderToCubemap.ToString (),
						"supportsShadows", SystemInfo.supportsShadows.ToString (),
						"supportsStencil", SystemInfo.supportsStencil.ToString (),
						"supportsVertexPrograms", SystemInfo.supportsVertexPrograms.ToString (),
						"supportsVibration", SystemInfo.supportsVibration.ToString (),
						"systemMemorySize", SystemInfo.systemMemorySize.ToString (),
						"totalAppTime", GameConfigComponent.instance.playerProgress.getTotalSessionTime ()));
						// This also stores the current coins as reported, so Update does not
						// report the same value again on the next frame.
						trackPlayerState ();
				}
		
				GameConfigVO.instance.applyRendererQuality (false);
		
				if (GameSoundManager.instance) {
						GameSoundManager.instance.preloadOnly = false;
				}
		
				// Switches performance sampling to a UI context labelled menu.
				GamePerformanceMonitorBehaviour.instance.setPerfContext (new GamePerfStats (GameConstants.TRACK_GAMEPERF, "menu", PerfSamppleContext.UI), true);

				if (AnalyticsComponent.instance) {
						AnalyticsComponent.instance.setEnablePush (true);
				}
				// A sync starts only when the downloader already has a newer manifest summary; the
				// coroutine then checks whether the version really changed.
				if (ManifestDownloaderComponent.instance && ManifestDownloaderComponent.instance.newManifestSummary != null) {
						Debug.Log ("New manifest available " + ManifestDownloaderComponent.instance.newManifestSummary.version + ", syncing...");
						StartCoroutine (CoDoMaifestSync ());
				}
		
				MovieClipPlayer.enableTrueTypeTextfield = true;
		
				// The as cast yields null for any other option type, and that case falls through
				// to the main menu.
				MenuOptionsVO options = CoreApplication.instance.currentLevelOptions as MenuOptionsVO;
				if (options != null && options.openScreenId == "map") {
						// The map path repeats the Awake loading-screen sequence around mapScreen,
						// keeping the loading screen on top while the map opens.
						LoadingScreenComponent.instance.handleLevelChangeAwake ();
						CongaUIController.instance.mapScreen ();
						LoadingScreenComponent.instance.forceLoadingScreenTop ();
						LoadingScreenComponent.instance.hideLoadingScreenModal (1);
				} else {
						CongaUIController.instance.backToMenu ();
				}
		}

		void Update ()
		{	
				// Without OnAppReady there is nothing to report yet, and without the config
				// component there is no progress to read.
				if (!initialised || !GameConfigComponent.instance) {
						return;
				}
				PlayerProgressVO progress = GameConfigComponent.instance.playerProgress;
				// The comparison is against the last reported value, not the previous frame: a
				// change from 100 to 130 is reported once, then nothing more until coins change
				// again.
				if (progress.coins != progress.lastReportCoins) {
						trackPlayerState ();
				}
		}
	
		/// <summary>
		/// Reads the old reported value first and stores the current coins as reported before
		/// tracking, so with lastReportCoins 100 and coins 130 the event carries last_c 100 and c
		/// 130.
		/// </summary>
		void trackPlayerState ()
		{
				PlayerProgressVO progress = GameConfigComponent.instance.playerProgress;
				int lastC = progress.lastReportCoins;
				progress.lastReportCoins = progress.coins;
				Analytics.track (GameConstants.TRACK_COINS_UPDATE,
						Tweener.Hash (
				"last_c", lastC,
				"c", progress.coins, 
				"total_t", progress.totalPlayerTime,
				"l", progress.xpLevel
			)
				);
		}
	
		/// <summary>
		/// Syncs the manifest, then reloads config data only if the manifest version actually
		/// changed.
		/// </summary>
		IEnumerator CoDoMaifestSync ()
		{
				if (!ManifestDownloaderComponent.instance) {
						yield break;
				}

				// Captured before the sync so it can be compared afterwards; if the versions are
				// equal the coroutine ends and nothing is reloaded.
				string currentVer = ManifestDownloaderComponent.instance.currentManifestVersion;
				// Waits for the downloader's own sync coroutine to finish before reading its
				// results.
				yield return StartCoroutine (ManifestDownloaderComponent.instance.CoSyncManifest (true, 0, null));
				// A missing manifest only logs a warning; the version check below still decides
				// whether to reload.
				if (ManifestDownloaderComponent.instance.currentManifest == null)
						Debug.LogWarning ("ManifestDownloaderComponent.instance.currentManifest==null");
				if (currentVer == ManifestDownloaderComponent.instance.currentManifestVersion) {
						yield break;
				}

				Debug.Log ("new data available");		

				//force game config to reload language
				GameConfigComponent gconf = GameConfigComponent.instance;
				// Each call re-reads one kind of config data; map data is only flagged through
				// newMapDataAvailable rather than reloaded here.
				gconf.reloadLang ();
				//force gameconfig to reload all current gameobject
				
				gconf.reloadStoreItems ();
				gconf.newMapDataAvailable = true;
				gconf.reloadLevelUp ();
				gconf.reloadPickups ();
				gconf.reloadMissions ();
				
				if (NameDatabase.instance!=null)
					NameDatabase.instance.reloadNames ();
			
				// Patching runs last, after every reload above and the optional name reload.
				gconf.patchGameConfig ();
		}
}
