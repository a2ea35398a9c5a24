using System;

using UnityEngine;

using pumpkin.core.net;

/// <summary>
/// Game settings and feature switches, kept in prefs. GameConfigComponent loads them at start,
/// applies the device profiles and publishes the result as instance.
/// </summary>
public class GameConfigVO : ValueObject
{
	public const string PREFS_KEY = "GameConfigVO_local";

	public static GameConfigVO instance;

	public GameConfigLimitsVO limits = new GameConfigLimitsVO();

	// device profile, set by applyLimits
	public bool isDesktop = true;
	public bool isLowDPI = false;

	// user settings (settings screen)
	public bool enableMusic = true;
	public bool enableSfx = true;
	public int qualitySetting = 3;
	public int gameTargetFps = 60;
	public int gameTargetOverlayCamFps = 30;
	public bool cameraBloomEnabled = true;
	public int userOverrideResolutionId = -1;
	public bool desktopIsFullscreen = true;

	// performance
	public int maxGibs = 64;
	public int maxCivBloodDecals = 32;
	public int maxZombies = 100;
	public float gibMinTime = 3.0f;
	public float gibTimeRand = 2.0f;
	public bool enableGibPhysics = true;
	public bool enableBloodExplode = true;
	public bool enableCivRayTest = true;
	public bool animYieldPerZombie = true;
	public bool gameSoundDynamicLoad = true;

	// input
	public float gestureScaling = 1.0f;
	public float gestureTriggerDistScale = 1.0f;
	public bool enableDefaultSwipeDrag = false;
	public bool enableSwipHUDHitTesting = true;

	// camera and map
	public float defaultPortraitOrhSize = 10.0f;
	public float defaultLandscapeOrhSize = 7.5f;
	public float defaultMapScaleFactor = 1.0f;
	public float minMapScale = 0.5f;
	public float maxMapScale = 2.0f;
	public float defaultMapScaleFactorLow = 1.5f;
	public float minMapScaleLow = 0.75f;
	public float maxMapScaleLow = 3.0f;
	public bool enableMapVignette = true;

	// game play
	public bool enableHUD = true;
	public bool enablePickups = true;
	public bool enableCivilianScreams = true;
	public bool enabledDeflectPlayer = true;
	public bool enableMissionHudProgress = true;
	public bool enableProgressObjectiveHint = true;
	public bool enableProgressSpeechBubbleHints = true;
	public bool enablePauseLowPassFilter = true;
	public float pauseLowPassFilter = 800.0f;
	public bool enablePostCampaingSkirmish = true;
	public bool globalEnableSkirmishAllLevels = false;
	public string[] levelInfoSkirmishTopMostStats = new string[] { "maxLengthLastBest", "maxLength", "totalSkirmishLevelTime", "civiliansCollected" };

	// gamble
	public int gambleWinChance = 45;
	public int minBetAmt = 100;

	// store
	public bool enableInApps = true;
	public bool enableStoreAnims = true;
	public bool enableLevelEndStore = true;
	public bool hideStoreMapBg = false;
	public float purchaseLoadingScreenTimeout = 30.0f;

	// social and services
	public bool enableFacebookShare = true;
	public bool enableTwitterShare = true;
	public bool enableGamecenterSubmitScore = false;
	public bool enableAppRatingLevelEndSuccess = true;
	public bool pauseEnableScreehshot = true;
	public bool enableSettingsBugReport = true;

	// developer
	public bool enableConsole = false;
	public bool enableDeveloerAdvancedOptions = false;
	public bool kiosMode = false;

	public GameConfigVO()
	{
	}

	/// <summary>
	/// The saved settings, or null when none are saved.
	/// </summary>
	public static GameConfigVO loadFrompPrefs()
	{
		return ValueObjectUtils.getPlayerPrefs<GameConfigVO>(PREFS_KEY, null);
	}

	public void saveToPrefs()
	{
		ValueObjectUtils.setPlayerPrefs(PREFS_KEY, this);
	}

	/// <summary>
	/// Back to the default settings, within the device limits. Not saved or applied here.
	/// </summary>
	public void reset()
	{
		copyFrom(new GameConfigVO());
		applyLimits();
	}

	/// <summary>
	/// Reads the device profile (desktop, low dpi screen) and clamps the settings into limits.
	/// </summary>
	public void applyLimits()
	{
		isDesktop = Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer;
		// small phone screens, e.g. 480x320
		isLowDPI = !isDesktop && Mathf.Max(Screen.width, Screen.height) < 960;

		if (limits == null)
		{
			limits = new GameConfigLimitsVO();
		}

		gameTargetFps = Mathf.Clamp(gameTargetFps, limits.minFps, limits.maxFps);
		gameTargetOverlayCamFps = Mathf.Clamp(gameTargetOverlayCamFps, limits.minFps, limits.maxFps);
		maxGibs = Mathf.Clamp(maxGibs, 0, limits.maxGibs);
		maxCivBloodDecals = Mathf.Clamp(maxCivBloodDecals, 0, limits.maxCivBloodDecals);
		qualitySetting = Mathf.Clamp(qualitySetting, 0, 5);
		gestureScaling = Mathf.Clamp(gestureScaling, 0.1f, 10.0f);
	}

	/// <summary>
	/// Small screens: a swipe covers fewer pixels, and the map vignette is left out.
	/// </summary>
	public void applyLowDpi()
	{
		gestureTriggerDistScale = 0.5f;
		enableMapVignette = false;
	}

	/// <summary>
	/// Screens wider than 1024: the swipe distance grows with the width.
	/// </summary>
	public void applyHiDefProfile()
	{
		gestureTriggerDistScale = Screen.width / 1024.0f;
	}

	/// <summary>
	/// Devices with little memory: fewer effects, lower quality, and only preloaded sounds.
	/// </summary>
	public void applyLowMemory()
	{
		maxGibs = Mathf.Min(maxGibs, 16);
		maxCivBloodDecals = Mathf.Min(maxCivBloodDecals, 8);
		enableGibPhysics = false;
		enableBloodExplode = false;
		cameraBloomEnabled = false;
		enableMapVignette = false;
		qualitySetting = Mathf.Min(qualitySetting, 1);
		gameSoundDynamicLoad = false;
	}

	/// <summary>
	/// Desktop only: the chosen resolution (-1 keeps the current one) and full screen setting.
	/// </summary>
	public void applyStandaloneFullscreen()
	{
		if (!isDesktop)
		{
			return;
		}

		Resolution[] resolutions = Screen.resolutions;
		if (resolutions != null && userOverrideResolutionId >= 0 && userOverrideResolutionId < resolutions.Length)
		{
			Resolution reso = resolutions[userOverrideResolutionId];
			Screen.SetResolution(reso.width, reso.height, desktopIsFullscreen);
		}
		else
		{
			Screen.fullScreen = desktopIsFullscreen;
		}
	}

	public void applyAudioSettings()
	{
		if (SoundManager.instance)
		{
			SoundManager.instance.enableMusic = enableMusic;
			SoundManager.instance.enableSfx = enableSfx;
		}
	}

	/// <summary>
	/// In game the frame rate is gameTargetFps; menus draw only the overlay and run at
	/// gameTargetOverlayCamFps. The quality setting picks texture size and anti aliasing.
	/// </summary>
	public void applyRendererQuality(bool inGame = true)
	{
		Application.targetFrameRate = inGame ? gameTargetFps : gameTargetOverlayCamFps;
		QualitySettings.masterTextureLimit = qualitySetting <= 1 ? 1 : 0;
		QualitySettings.antiAliasing = (inGame && qualitySetting >= 4) ? 4 : 0;
	}
}
