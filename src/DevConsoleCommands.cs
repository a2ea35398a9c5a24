/*
 * Registers named developer commands with ConsoleCommands when the component starts, and
 * implements each one as a handler taking the split command line. Handlers read arguments from
 * args[1] onward and never use args[0]. Several of them log the current value when given no
 * argument and change it when given one. State is reached through static instances such as
 * GameConfigComponent, MapService, HUD and Camera.main. Several handlers write player progress
 * back with saveToPrefs or load the menu level on the map afterwards.
 */
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.game;
using pumpkin.swf;
using pumpkin.utils;
using UnityEngine;

public class DevConsoleCommands : MonoBehaviour
{
    /// <summary>
    /// Renames this GameObject, then registers each command name with an empty help string and its
    /// handler; the commands become usable only once Start has run.
    /// </summary>
    void Start()
    {
        name = "DebugConsole";

        ConsoleCommands.AddCommand("test",                  "",      test);
        ConsoleCommands.AddCommand("Quality",               "",      quality);
        ConsoleCommands.AddCommand("fps",                   "",      fps);        
        ConsoleCommands.AddCommand("ortho",                 "",      ortho);
        ConsoleCommands.AddCommand("moveSpeed",             "",      moveSpeed);
        ConsoleCommands.AddCommand("endLevel",              "",      endLevel);
        ConsoleCommands.AddCommand("mission.list",          "",      mission_list);
        ConsoleCommands.AddCommand("mission.clear",         "",      mission_clear);
        ConsoleCommands.AddCommand("mission.addMissionToLevel","",   mission_addMissionToLevel); 
        ConsoleCommands.AddCommand("mission.addMissionGlobal","",    mission_addMissionGlobal); 
        ConsoleCommands.AddCommand("mission.randomMissions","",      mission_randomMissions); 
        ConsoleCommands.AddCommand("perk.addPerk",          "",      perk_addPerk); 
        ConsoleCommands.AddCommand("perk.addSlot",          "",      perk_addSlot); 
        ConsoleCommands.AddCommand("editor.default_editor_level","", editor_default_editor_level);
        ConsoleCommands.AddCommand("player.resetProgress",  "",       player_resetProgress);
        ConsoleCommands.AddCommand("player.save",           "",       player_save);
        ConsoleCommands.AddCommand("player.xplevel",        "",       player_xpLevel);
        ConsoleCommands.AddCommand("player.xpstars",        "",       player_xpstars);
        ConsoleCommands.AddCommand("player.coins",          "",       player_coins);
        ConsoleCommands.AddCommand("player.dump",           "",       player_dump);
        ConsoleCommands.AddCommand("dev.testMission",       "",       dev_testMission);        
        ConsoleCommands.AddCommand("time.scale",            "",       time_scale);    
        ConsoleCommands.AddCommand("unlockAll",             "",       unlockAll);
        ConsoleCommands.AddCommand("debug.unlockToDay",     "",       debug_unlockToDay);
        ConsoleCommands.AddCommand("debug.simQueueLevelDayUnlock","", debug_simQueueLevelDayUnlock);
        ConsoleCommands.AddCommand("debug.simMissionRewardStar","",       debug_simMissionRewardStar);    
        ConsoleCommands.AddCommand("input.touchSenstitivity","",      input_touchSenstitivity);        
        ConsoleCommands.AddCommand("dev.linkIdent",              "",       dev_linkIdent);    
        ConsoleCommands.AddCommand("dev.ttfRefresh",              "",       dev_ttfRefresh);        
        ConsoleCommands.AddCommand("dev.resetBanners",              "",       dev_resetBanners);  
        ConsoleCommands.AddCommand("dev.namedb.dump",               "",       dev_namedb_dump);       
        ConsoleCommands.AddCommand("dev.namedb.dumpCached",         "",       dev_namedb_dumpCached);       
        ConsoleCommands.AddCommand("dev.appTime",         "",       dev_appTime);       
        ConsoleCommands.AddCommand("dev.totalAppTime",         "",       dev_totalAppTime);       
        ConsoleCommands.AddCommand("dev.roulette_selftest",         "",       dev_roulette_selftest);            
        ConsoleCommands.AddCommand("dev.debugScreenDisplayObjects", "",       dev_debugScreenDisplayObjects);       
        ConsoleCommands.AddCommand("dev.manifest_code",         "",       dev_manifest_code);       
        ConsoleCommands.AddCommand("screen.resolution",       "",       screen_resolution);   
        ConsoleCommands.AddCommand("screen.fullscreen",       "",       screen_fullscreen);
        ConsoleCommands.AddCommand("screen.aspect",           "",       screen_aspect);
        ConsoleCommands.AddCommand("screen.cameraResetAspect","",       screen_cameraResetAspect);
        ConsoleCommands.AddCommand("screen.cameraInfo",       "",       screen_cameraInfo);
        ConsoleCommands.AddCommand("screen.matchNativeResolution","",   screen_matchNativeResolution);
        ConsoleCommands.AddCommand("testvalueobject","",                testvalueobject);
    }

    void test(string[] args)
    {
        // Looks up a level-up entry by the integer in args[1] and logs its display name and id. A
        // missing or non-numeric argument makes the index or int.Parse throw.
        LevelUpVO lvo = GameConfigComponent.instance.levelUpService.getByLevelId( int.Parse(args[1]) );
        Debug.Log( ""+lvo.displayName+", "+lvo.levelId);
    }


    void editor_default_editor_level(string[] args)
    {
        // With an argument, stores args[1] under default_editor_level and deletes
        // default_editor_test_mission. With none, it only logs the current setting.
        if (args.Length < 2)
        {
            Debug.Log("default_editor_level=" + PlayerPrefs.GetInt("default_editor_level"));
            return;
        }

        PlayerPrefs.SetString("default_editor_level", args[1]);
        PlayerPrefs.DeleteKey("default_editor_test_mission");
    }



    void quality(string[] args)
    {

    }

    void fps(string[] args)
    {
        // Sets Application.targetFrameRate when a value is given, then always echoes the current
        // value to the console; args of fps and 30 print targetFrameRate: 30.
        if (args.Length >= 2)
        {
            int value = int.Parse(args[1]);
            Application.targetFrameRate = value;
        }

        DebugManager.instance.DebugConsole.LogAppend("targetFrameRate: " + Application.targetFrameRate);
    }
 
    void ortho(string[] args)
    {
        // Follows the same pattern as fps for Camera.main.orthographicSize. float.Parse follows
        // the current culture's decimal separator.
        if (args.Length >= 2)
        {
            float value = float.Parse(args[1]);
            Camera.main.orthographicSize = value;
        }

        DebugManager.instance.DebugConsole.LogAppend("Camera.mainCamera.orthographicSize: " + Camera.main.orthographicSize);
    }

    void moveSpeed(string[] args)
    {
        // Same read-or-set pattern, applied to SnakeController.instance.moveSpeed.
        if (args.Length >= 2)
        {
            float value = float.Parse(args[1]);
            SnakeController.instance.moveSpeed = value;
        }

        DebugManager.instance.DebugConsole.LogAppend("SnakeController.instance.moveSpeed: " + SnakeController.instance.moveSpeed);
    }

    void endLevel(string[] args)
    {
        HUD.instance.showEndLevel( );
    }

    void mission_list( string[] args )
    {
        // dump state of all the missions
        if (HUD.instance)
        {
            Debug.Log("Current level");
            LevelProgressVO levelProgressVO = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(HUD.instance.m_LevelInfo.uniqueLevelId);
            Debug.Log(LevelProgressVO.dumpMissions(levelProgressVO.activeMissions));
        }

        Debug.Log("Secondary missions:");
        List<MissionStateVO> mlist = GameConfigComponent.instance.playerProgress.globalActiveMissions;
        Debug.Log(LevelProgressVO.dumpMissions(mlist));
    }

    void mission_clear(string[] args )
    {
    }


    void mission_addMissionGlobal(string[] args)
    {
        string name = args[1];

        // An unknown name logs an error and leaves the list untouched. A found mission becomes a
        // fresh MissionStateVO with only its id set, which replaces every existing global mission
        // as the sole entry.
        MissionEntryVO meVO = MissionService.instance.getMissionByName(name);
        if (meVO == null)
        {
            Debug.LogError("mission '" + name + "' not found");
            return;
        }

        MissionStateVO msVO = new MissionStateVO();
        msVO.missionId = meVO.id;

        Debug.Log("ission.id;=" + meVO.id);
        Debug.Log("mission.name;=" + meVO.name);

        GameConfigComponent.instance.playerProgress.globalActiveMissions.Clear();
        GameConfigComponent.instance.playerProgress.globalActiveMissions.Add(msVO);
        Debug.Log(LevelProgressVO.dumpMissions( GameConfigComponent.instance.playerProgress.globalActiveMissions));
    }

    void mission_addMissionToLevel(string[] args)
    {
    }

    void mission_randomMissions(string[] args)
    {
    }

    void perk_addPerk(string[] args)
    {
        // Expects a slot number, then a store item id, as in perk.addPerk 1 someItem. The item
        // must exist in StoreService or nothing changes, and the HUD perk display refreshes only
        // when a HUD exists.
        int slot = int.Parse(args[1]);
        string item = args[2];


        if (StoreService.instance.getItem(item) == null)
        {
            Debug.LogError("Product '" + item + "' doesnt exist");
            return;
        }

        GameConfigComponent.instance.playerProgress.setLoadoutSlot(slot, item);

        if (HUD.instance)
        {
            HUD.instance.onUpdatePerks();
        }
    }

    void perk_addSlot(string[] args)
    {
        // Each call adds one more available loadout slot.
        GameConfigComponent.instance.playerProgress.loadoutSlotsAvailable++;
    }

    void player_resetProgress(string[] args)
    {
        // Restores default progress and saves it at once, so the reset persists in PlayerPrefs.
        GameConfigComponent.instance.playerProgress.resetDefault();
        GameConfigComponent.instance.playerProgress.saveToPrefs();
    }

    void player_save(string[] args)
    {
        GameConfigComponent.instance.playerProgress.saveToPrefs();
    }

    void player_xpLevel(string[] args)
    {
        // Without an argument, logs the raw xpLevel next to the level id that the progress object
        // resolves it to.
        if (args.Length < 2)
        {
            Debug.Log("player_level[data.xpLevel=" + GameConfigComponent.instance.playerProgress.xpLevel + "]=" + GameConfigComponent.instance.playerProgress.getPlayerLevel().levelId);
            return;
        }

        int newXP = int.Parse(args[1]);
        // Setting a level also zeroes star progress, saves, and dispatches PlayerLevelUpEvent
        // through the UI controller so its listeners hear of the change.
        GameConfigComponent.instance.playerProgress.xpLevel = newXP;
        GameConfigComponent.instance.playerProgress.xpStarProgress = 0; // reset star progress to 0
        GameConfigComponent.instance.playerProgress.saveToPrefs();

        CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerLevelUpEvent());    
    }

    void player_xpstars(string[] args)
    {
        if (args.Length < 2)
        {
            Debug.Log("player_xpstars=" + GameConfigComponent.instance.playerProgress.xpStarProgress);
            return;
        }

        // Sets only the star progress, but still saves and dispatches PlayerLevelUpEvent like
        // player.xplevel.
        int newStars= int.Parse(args[1]);
        GameConfigComponent.instance.playerProgress.xpStarProgress = newStars;
        GameConfigComponent.instance.playerProgress.saveToPrefs();

        CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerLevelUpEvent());    
    }



    void player_coins(string[] args)
    {
        if (args.Length < 2)
        {
            Debug.Log("player_coins=" + GameConfigComponent.instance.playerProgress.coins);
            return;
        }

        // With player.coins 250, stores 250, saves, and announces it with PlayerCoinsChangeEvent.
        int newCoins = int.Parse(args[1]);
        GameConfigComponent.instance.playerProgress.coins = newCoins;
        GameConfigComponent.instance.playerProgress.saveToPrefs();

        CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerCoinsChangeEvent());    
    }

    void player_dump(string[] args)
    {

        // Builds one readable block per entry in completedLevels, combining its saved state with
        // MapService's map data for the same levelId.
        PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;

        string res = "";

        res += "coins: "             + playerProgress.coins + "\n";
        res += "xpLevel: "           + playerProgress.xpLevel + "\n";
        res += "xpStarProgress: "    + playerProgress.xpStarProgress + "\n";

        res += "level states: " + "\n";
            
        for (int i = 0; i < playerProgress.completedLevels.Count; i++)
        {
            LevelProgressVO LPVO = playerProgress.completedLevels[i];
            res += " ---------------------- \n";
            res += "   LevelId: " + LPVO.levelId + "\n";
            res += "   unlocked: " + LPVO.isUnlocked + "\n";
            res += "   available: " + LPVO.available + "\n";
            res += "   shownLevelUnlock: " + LPVO.shownLevelUnlock + "\n";
            res += "   isNew: " + LPVO.isNew + "\n";
            res += "   playCount: " + LPVO.playCount + "\n";
            res += "   completedCount: " + LPVO.completedCount + "\n";
            res += "   lastPlayTime: " + LPVO.lastPlayTime + "[ " + LPVO.getTimeSinceLevelPlayed() + " ]\n";

            MapLevelInfoVO MLIVO =  MapService.instance.findLevelById(LPVO.levelId);

            res += "   levelIndex: " + MLIVO.uniqueLevelId + "\n";
            res += "   displayName: " + MLIVO.displayName + "\n";
            res += "   dayNumber: " + MLIVO.dayNumber + "\n"; 
        }
            
        // The full JSON is logged first, and the per-level text follows as a separate log entry.
        Debug.Log(playerProgress.toJson());
        Debug.Log(res);
    }


    public static void dev_testMission(string[] args)
    {

    }

    void time_scale(string[] args)
    {
        if (args.Length >= 2)
        {
            // set timer scale
            float value = float.Parse(args[1]);

            // With a value, goes through SnakeController.setTimeScale when a snake controller
            // exists, and otherwise sets Time.timeScale directly.
            if (SnakeController.instance)
                SnakeController.instance.setTimeScale(value);
            else
                Time.timeScale = value;
        }
        else
        {            
            Debug.Log("Time.timeScale=" + Time.timeScale);
        }
    }

    void unlockAll(string[] args)
    {
        // Calls unlockLevel with no arguments on every level MapService returns, then loads the
        // menu level with map options.
        List<MapLevelInfoVO> MLIList = MapService.instance.getAllLevels();

        for(int i = 0; i < MLIList.Count; i++)
        {
            MLIList[i].unlockLevel();
        }            

        CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, new MenuOptionsVO("map"));        
    }

    void uniswf_dumpSwfContextCacheToXml(string[] args)
    {
        // Logs UniSWF's cached SWF contexts as XML.
        Debug.Log(UniSWFSceneDebugger.dumpSwfContextCacheToXml());
    }

    void debug_unlockToDay(string[] args)
    {
        // Rebuilds progress for day args[1]: clears completed levels and queued unlocks, then
        // walks getAllLevels(false) in order until the first level with a greater dayNumber.
        // Earlier days pass false and days equal to the argument pass true, the flag logged as
        // queueUnlock. For days 1,1,2,3 and argument 2, levels 0 and 1 pass false, level 2 passes
        // true, and level 3 ends the loop. A failed unlock logs an error and the loop continues.
        int dayNumber = int.Parse(args[1]);
                
        Debug.Log("debug_unlockToDay " + dayNumber);        
        GameConfigComponent.instance.playerProgress.completedLevels.Clear();
        GameConfigComponent.instance.playerProgress.queuedLevelUnlocks.Clear();

        List<MapLevelInfoVO> MLIList = MapService.instance.getAllLevels(false);

        for (int i = 0; i < MLIList.Count; i++)
        {
            if (MLIList[i].dayNumber > dayNumber)
                break;

            Debug.Log("Unlock level[" + i + "] day: " + MLIList[i].dayNumber + ", queueUnlock=" + (MLIList[i].dayNumber == dayNumber));

            if(!MLIList[i].unlockLevel(MLIList[i].dayNumber == dayNumber))
                Debug.LogError("Failed to unlock level: " + MLIList[i].unityLevelName);
        }

        CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, new MenuOptionsVO("map"));
    }
    
    void debug_simQueueLevelDayUnlock(string[] args)
    {
        // Immulate queing a level-unlock via a completed level with dayNumber equal to specified value,
        // We queue the unlocking of this level, causeing the popup to be displayed when we read the map.
        int dayNumber = int.Parse(args[1]);

        Debug.Log("debug_unlockToDay " + dayNumber);
        List<MapLevelInfoVO> MLIList = MapService.instance.getAllLevels(false);

        // Unlike debug.unlockToDay, this keeps existing progress and scans the whole list,
        // touching only levels on exactly that day, so the flag passed is always true.
        for (int i = 0; i < MLIList.Count; i++)
        {
            if (MLIList[i].dayNumber != dayNumber)
                continue;

            Debug.Log("Unlock level[" + i + "] day: " + MLIList[i].dayNumber + ", queueUnlock=" + (MLIList[i].dayNumber == dayNumber));
               
            MLIList[i].unlockLevel(MLIList[i].dayNumber == dayNumber);
        }

        CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, new MenuOptionsVO("map"));
    }

    void debug_simMissionRewardStar(string[] args)
    {
        // Only loads the menu level on the map, with the same options as the unlock commands.
        CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, new MenuOptionsVO("map"));
    }

    void input_touchSenstitivity(string[] args)
    {
        // Logs gestureScaling when given no argument, and otherwise replaces it with the parsed
        // float.
        if (args.Length < 2)
        {
            Debug.Log("gestureScaling=" + GameConfigVO.instance.gestureScaling);
            return;
        }

        GameConfigVO.instance.gestureScaling = float.Parse(args[1]);
    }

    void dev_linkIdent(string[] args)
    {
        string email = args[1];        
        // Logs the email with this device's UUID, then sends TRACK_DEV_IDENT through pumpkin
        // analytics with data built by CoreApplication.Hash from the email.
        Debug.Log("Linking email '" + email + "' to uuid '" + UUID.uuid);

        pumpkin.analytics.Analytics.track(GameConstants.TRACK_DEV_IDENT, CoreApplication.Hash("email", email));        
    }



    void dev_ttfRefresh(string[] args)
    {
        UnityTTFBitmapTextField.forceRenderAllTTFTextFields();
    }

    /// <summary>
    /// Calls clearPresentCount on each banner in BannerManager's list.
    /// </summary>
    void dev_resetBanners(string[] args)
    {
        for (int i = 0; i < BannerManager.instance.bannerList.Count; i++)
        {
            BannerManager.instance.bannerList[i].clearPresentCount();
        }
    }

    void dev_namedb_dump(string[] args)
    {
        // Passes the parsed args[1] when given and null otherwise, so dumpAllNames accepts both an
        // int and null.
        if (args.Length > 1)
        {
            NameDatabase.instance.dumpAllNames(int.Parse(args[1]));
        }
        else
        {
            NameDatabase.instance.dumpAllNames(null);
        }
    }

    void dev_namedb_dumpCached(string[] args)
    {
        NameDatabase.instance.dumpCached();
    }

    void dev_appTime(string[] args)
    {
        // Logs the current session time from player progress; dev.totalAppTime below logs
        // getTotalSessionTime the same way.
        Debug.Log("" + GameConfigComponent.instance.playerProgress.getCurrentSessionTime());
    }

    void dev_totalAppTime(string[] args)
    {
        Debug.Log("" + GameConfigComponent.instance.playerProgress.getTotalSessionTime());
    }

    void dev_roulette_selftest(string[] args)
    {
      
    }

    void dev_debugScreenDisplayObjects(string[] args)
    {
        // Logs the display-object hierarchy under the overlay camera's stage, as formatted by
        // MovieClipDebugDraw.
        MovieClipOverlayCameraBehaviour overlayCamera = MovieClipOverlayCameraBehaviour.instance;
        Debug.Log(MovieClipDebugDraw.dumpHierarchy(overlayCamera.stage));
    }

    void dev_manifest_code(string[] args)
    {
        // Stores the integer from args[1] in PlayerPrefs, where it persists across restarts.
        PlayerPrefs.SetInt("_developer_manifest_code", int.Parse(args[1]));
    }

    void screen_resolution(string[] args)
    {
        Resolution r = Screen.currentResolution;
        Debug.Log("r=" + r.width + ", " + r.height);
    }

    void screen_fullscreen(string[] args)
    {
        // An argument of 1 turns fullscreen on, and any other number turns it off.
        Screen.fullScreen = (int.Parse(args[1]) == 1);
    }

    void screen_cameraInfo(string[] args)
    {
        Camera camera = Camera.main;
        Debug.Log("rect: " + camera.rect);
        Debug.Log("pixelRect: " + camera.pixelRect);
        Debug.Log("aspect: " + camera.aspect);
    }

    /// <summary>
    /// ResetAspect returns Camera.main to computing its aspect from the screen, undoing any
    /// screen.aspect override.
    /// </summary>
    void screen_cameraResetAspect(string[] args)
    {
        Camera camera = Camera.main;
        camera.ResetAspect();
    }

    void screen_aspect(string[] args)
    {
        Camera camera = Camera.main;

        // Overrides Camera.main's aspect only when args[1] is given, and always logs the resulting
        // value.
        if (args.Length > 1)
            camera.aspect = float.Parse(args[1]);

        Debug.Log("aspect: " + camera.aspect);
    }

    void screen_matchNativeResolution(string[] args)
    {
        Resolution r = Screen.currentResolution;
        // Applies the width and height from Screen.currentResolution in fullscreen mode.
        Screen.SetResolution( r.width, Screen.currentResolution.height, true );
    }

    /// <summary>
    /// Round-trip check for PlayerProgressVO JSON: fills one top-level field and one nested level
    /// entry, serialises, decodes into a new object with copyFrom, and compares. It logs the first
    /// mismatch and stops, or logs PASS! when all three values match.
    /// </summary>
    void testvalueobject(string[] args)
    {
        PlayerProgressVO a = new PlayerProgressVO();
        a.ACH_hitWallCnt = 500;
        
        // The second argument is true here and false for b, where a null result is treated as a
        // failed round trip before any value is compared.
        LevelProgressVO LevelA = a.getLevelProgressForLevelId("test1", true);
        LevelA.isNew = true;
        LevelA.lastPlayTime = 1500;

        string jsonA = a.toJson();
        Debug.Log("jsonA="+jsonA);

        // unserialise into B
        PlayerProgressVO b = new PlayerProgressVO();
        b.copyFrom(pumpkin.core.serialization.json.JSON.decode(jsonA));
        LevelProgressVO LevelB = b.getLevelProgressForLevelId("test1", false);

        if (LevelB == null)
        {
            Debug.Log("testB==null, inner was not unserialised");
            return;
        }

        if(a.ACH_hitWallCnt != b.ACH_hitWallCnt)
        {
            Debug.Log("AssertFail[ACH_hitWallCnt] " + a.ACH_hitWallCnt + " != " + b.ACH_hitWallCnt);
            return;
        }

        if (LevelA.isNew != LevelB.isNew)
        {
            Debug.Log("AssertFail[isNew] " + LevelA.isNew + " != " + LevelB.isNew);
            return;
        }

        if (LevelA.lastPlayTime != LevelB.lastPlayTime)
        {
            Debug.Log("AssertFail[lastPlayTime] " + LevelA.lastPlayTime + " != " + LevelB.lastPlayTime);
            return;
        }

        Debug.Log("PASS!");
    }


    /// <summary>
    /// Logs both values and the comment when a and b differ; nothing is logged when they are equal.
    /// </summary>
    void assertEquals(object a, object b, string comment)
    {
        if (a != b)
        {
            Debug.Log("assertEquals FAIL " + a + " != " + b + ", " + comment);
        }
    }
}
