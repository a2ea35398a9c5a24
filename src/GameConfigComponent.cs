/*
 * Sets up the game's configuration and data services when the component starts, and offers methods
 * to reload them later. Start-up loads saved settings or falls back to defaults. It adjusts them
 * for low DPI, screen width above 1024 and memory under 256 MB, then publishes them as
 * GameConfigVO.instance. After that it creates the services, loads towns and missions, saved
 * player progress, store items, pickups and XP levels, and unlocks the first level. The static
 * instance is set first, so other code can reach playerProgress and the services. Each reload
 * method replaces its cache as a whole from manifest JSON data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using pumpkin.core.net;
using pumpkin.core.utils;
using pumpkin.utils;

public class GameConfigComponent : CoreComponentBehaviour
{

	public MapService mapService;
	public MissionService missionService;
	
	public StoreService storeService;
	public LevelUpService levelUpService;
	
	public GameConfigVO gameConfig;
	
	private GameObject conObj;
		
	/// <summary>
	/// This empty object is replaced by the saved progress during start-up.
	/// </summary>
	public PlayerProgressVO playerProgress = new PlayerProgressVO();
	
	public override IEnumerator OnComponentStart ()
	{
		instance = this;
		
		// Set only once: a nonzero value, from an earlier start or from the inspector, is kept.
		if (appStartTime == 0)
			appStartTime = Time.time;
		
		gameConfig = GameConfigVO.loadFrompPrefs();
        if (gameConfig == null)
            gameConfig = new GameConfigVO();

		gameConfig.applyLimits();
        if (gameConfig.isLowDPI)
           gameConfig.applyLowDpi();

		if (Screen.width > 1024)
			gameConfig.applyHiDefProfile();
		
		if (SystemInfo.systemMemorySize < 256)
			gameConfig.applyLowMemory();
		
		// Published only after all profile adjustments, so readers of GameConfigVO.instance see
		// the adjusted settings.
		GameConfigVO.instance = gameConfig;

		gameConfig.applyStandaloneFullscreen();
		
		gameConfig.applyAudioSettings();
		
		
		// missionService must exist before loadLevels runs, because that call ends by writing
		// missionService.cachedMissions.
		mapService = new MapService();
		missionService = new MissionService();
		
		loadLevels();
		
		
		playerProgress = PlayerProgressVO.loadFrompPrefs();
		
		
		
		// The reload calls below assign into these services, so each service must be created
		// before its reload: storeService before reloadStoreItems and reloadPickups, and
		// levelUpService before reloadLevelUp.
		storeService = new StoreService();
		
		reloadStoreItems();
		if (verbose)
			Debug.Log("Loaded " + storeService.cachedStoreItemsDict.Count + " store items");
		
		reloadPickups();
		if (verbose)
			Debug.Log("Loaded " + storeService.cachedPickupItemsDict.Count + " pickup items");
		if (verbose)
			Debug.Log("Loaded " + storeService.cachedRandPickupSelectors.Count + " rand pickup selector items");
		
		
		levelUpService = new LevelUpService();
		
		reloadLevelUp();
		if (verbose)
			Debug.Log("Loaded " + levelUpService.cachedLevelUpLogic.Count + " xp levels");
		
		mapService.ensureFirstLevelUnlocked();
		
		
		
		
		
		
		// On desktop, merges a '<resource>.desktop' text asset into the localization when
		// Resources holds one. If the asset is missing, the strings stay as they are.
		if (gameConfig.isDesktop)
		{
			//Apply file override replacements some of the mobile only text
			if (pumpkin.core.text.Localization.instance is pumpkin.core.text.DefaulLocalization)
			{
				var localization = pumpkin.core.text.Localization.instance as pumpkin.core.text.DefaulLocalization;
				string resName = localization.localResourceName + ".desktop";

				TextAsset overrideAsset = Resources.Load<TextAsset>(resName);
				if (overrideAsset)
				{
					localization.parseJson(overrideAsset.text, "desktopOverrides", true);
				}
			}
		}
		
		
		
		steamManagerGo = (GameObject)Instantiate(Resources.Load("prefabs/appComponents/SteamManager"));
		
		
		OnConsoleChanges();

		yield break;
	}
	

	public bool verbose = false;
	
	public bool newMapDataAvailable = false;
	
	public float appStartTime = 0f;
	public static GameConfigComponent instance;
	public Font[] referenceFonts;
	
	/// <summary>
	/// Makes the console object match gameConfig.enableConsole. It instantiates the prefab under
	/// this object when the console is enabled and missing, and destroys it when disabled and
	/// present. A call with nothing to change does nothing.
	/// </summary>
	public void OnConsoleChanges()
	{
		if (gameConfig.enableConsole && !conObj)
		{
			conObj = (GameObject)Instantiate(Resources.Load("prefabs/appComponents/Console"));
			conObj.transform.parent = transform;
		}
		else if (!gameConfig.enableConsole && conObj)
		{
			Destroy(conObj);
		}
	}

	public int menuCount = 0;

	public bool gameCenterAvailable = false;
	
	public bool gameCenterAchievmentsAvailable = false;

	/// <summary>
	/// Replaces the mission cache from MissionEntry_all.json and numbers each mission by its
	/// position in the list. It then passes the list to MapService to attach missions to town
	/// levels. Because ids are positions, they change if the file's order changes.
	/// </summary>
	public void reloadMissions()
	{
        missionService.cachedMissions = new List<MissionEntryVO>();
        missionService.cachedMissions = ManifestJsonDataCache.getManifestResourceList<MissionEntryVO>("levelData/MissionEntry_all.json");
        
        for (int i = 0; i < missionService.cachedMissions.Count; i++)
        {
            missionService.cachedMissions[i].id = i;
        }
		
		MapService.instance.importMissionsFromTownLevels(missionService.cachedMissions);
		if (verbose)
			Debug.Log("Loaded " + missionService.cachedMissions.Count + " missions");
	}

    /// <summary>
    /// Loads towns, builds the index, then reloads missions. If the town load fails, it logs an
    /// error, keeps an empty town list, and skips both indexing and missions.
    /// </summary>
    public void loadLevels()
	{
		MapService.instance.cachedTowns = ManifestJsonDataCache.getManifestResourceList<TownEntryVO>("levelData/local_Towns_all.json");

        if (MapService.instance.cachedTowns == null)
        {
            Debug.LogError("Failed to load town level data");
            MapService.instance.cachedTowns = new List<TownEntryVO>();
            return;
        }
        else
        {
            if (verbose)
                Debug.Log("Loaded " + MapService.instance.cachedTowns.Count + " towns");
        }

		MapService.instance.createIndex();

        reloadMissions();
	}
	
	public void reloadStoreItems()
	{
		storeService.cachedStoreItemsDict = ManifestJsonDataCache.getManifestResourceDict<StoreItemEntryVO>("levelData/StoreItemEntry_all.json", "name");
	}

	
	/// <summary>
	/// Calls setLocal with the locale that is already in use.
	/// </summary>
	public void reloadLang()
	{
		pumpkin.core.text.Localization.setLocal(pumpkin.core.text.Localization.instance.getLocale());
	}
	/// <summary>
	/// Reloads only while the flag is set. The flag is cleared before loadLevels, so repeat calls
	/// do nothing until newMapDataAvailable is set again.
	/// </summary>
	public void reloadMapDataIfAvailable()
	{
        if (!newMapDataAvailable)
        {
            return;
        }

		newMapDataAvailable = false;
		
		loadLevels();
	}
	
	/// <summary>
	/// The list is sorted with LevelUpSorter straight after loading, so each reload is sorted
	/// again.
	/// </summary>
	public void reloadLevelUp()
	{
		levelUpService.cachedLevelUpLogic = ManifestJsonDataCache.getManifestResourceList<LevelUpVO>("levelData/LevelUp_all.json");

        levelUpService.cachedLevelUpLogic.Sort(new LevelUpSorter());
	}
	
	/// <summary>
	/// Both dictionaries are keyed by each entry's name field.
	/// </summary>
	public void reloadPickups()
	{
		storeService.cachedPickupItemsDict = ManifestJsonDataCache.getManifestResourceDict<PickupItemEntryVO>("levelData/PickupItemEntry_all.json", "name");
		storeService.cachedRandPickupSelectors = ManifestJsonDataCache.getManifestResourceDict<PickupSpawnRandChanceVO>("levelData/PickupSpawnRandChance_all.json", "name");
	}
	
	

    public GameObject steamManagerGo;

	// hack gameconfig stuff here for ui overrides
	public void patchGameConfig()
	{
		var rawJson = pumpkin.core.resources.CoreResources.Load("GameConfigPatch.json", typeof(string)) as string;
		if (rawJson != null)
		{
			var collection = (GenericCollection)pumpkin.core.serialization.json.JSON.decode(rawJson, true);

			gameConfig.copyFrom(collection);
		}
	}
}
