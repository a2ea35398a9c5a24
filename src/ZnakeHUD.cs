/*
 * A HUD subclass whose OnAppReady sets up the screen for the level about to be played. It applies
 * config to sound, the overlay camera and rendering, builds the HUD movie clip and finds its child
 * clips. It resolves the level info from the current level options, records a play and fresh level
 * stats, and instances that level's missions. It then starts music, reports analytics and
 * performance, and hides the loading screen. Most state lives in inherited fields that the other
 * HUD handlers share.
 */
using UnityEngine;
using System.Collections.Generic;

using pumpkin.tweener;
using pumpkin.events;
using pumpkin.text;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.ui;
using pumpkin.core.text;
using pumpkin.analytics;

public class ZnakeHUD : HUD {

    public ZnakeHUD() {
    }

    override public void OnAppReady() {
        
        
        m_Ready = true;
        // Sounds are preloaded only when dynamic loading is off.
        GameSoundManager.instance.preloadOnly = !GameConfigVO.instance.gameSoundDynamicLoad;

        MovieClipOverlayCameraBehaviour.instance.enabled = GameConfigVO.instance.enableHUD;

        GameConfigVO.instance.applyRendererQuality(true);
        updateOrhtoSize(true);
        
        // The stage must be set before the HUD clip is added to it below.
        stage = MovieClipOverlayCameraBehaviour.instance.stage;
        // These linkage types are registered before the HUD movie clip is built.
        MovieClipPlayer.registerGlobalLinkage(typeof(PerkSlotIcon));
        MovieClipPlayer.registerGlobalLinkage(typeof(StoreItemIcon));

        m_PlayerProgress = GameConfigComponent.instance.playerProgress;

        screenMc = new MovieClip(GameConstants.HUD_MC);
        stage.addChild(screenMc);
        // The same handler also runs once directly further down, with a null event, to set the
        // starting rotation state.
        screenMc.addEventListener("LayoutGUIProfileChange",onUpdateRotationUIState);
        confirm_container = screenMc.getChildByName<MovieClip>("confirm_container");
        mode_container = screenMc.getChildByName<MovieClip>("mode_container");

        slots_container = new HorizontalItemContainer(screenMc.getChildByName<MovieClip>("slots_container"));
        
        feedback_confirm_container = screenMc.getChildByName<MovieClip>("feedback_confirm_container");
        startmessage_confirm_container = screenMc.getChildByName<MovieClip>("startmessage_confirm_container");
        pause_btn = screenMc.getChildByName<MovieClip>("pause_btn");
        ScreenUtils.createButton(pause_btn, onPause);

        skip_btn = screenMc.getChildByName<MovieClip>("skip_btn");
        skip_btn.visible = false;

        objective_hint = screenMc.getChildByName<MovieClip>("objective_hint");
        objective_hint.visible = objective_hint_visible;
        m_GeneriConfir = new MovieClip(GameConstants.HUD_SWF + ":GenericConfirm");

        // A custom map wraps the level info, so the level info is taken from its mapLevelInfo.
        if(CoreApplication.instance.currentLevelOptions is CustomMapLevelInfoVO) {
			m_CustomMapLevelInfo = CoreApplication.instance.currentLevelOptions as CustomMapLevelInfoVO;
			m_LevelInfo = m_CustomMapLevelInfo.mapLevelInfo;
			Debug.Log("m_CustomMapLevelInfo=" + m_CustomMapLevelInfo);
		}else{
			m_LevelInfo = CoreApplication.instance.currentLevelOptions as MapLevelInfoVO;
		}
        if(GameConfigComponent.instance == null) {
            Debug.Log("GameConfigComponent.instance===NULL");
            GameConfigComponent.instance = new GameConfigComponent(); 
        }

        // An empty level info stands in when the options held none, so the field reads below still
        // work.
        if (m_LevelInfo == null) {

            m_LevelInfo = new MapLevelInfoVO();

        }

        LevelProgressVO levelProgress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(m_LevelInfo.uniqueLevelId,true);

        // Counted each time the HUD becomes ready, before any mission runs.
        levelProgress.playCount++;

        if(skip_btn != null) {
            ScreenUtils.createButtonWithLabel(skip_btn,Localization.t("ID_HUD_SKIPTUTORIAL"),onSkipTutorial);
            ButtonUtils.autoFitButtonText(skip_btn, new Vector2(0, 0), 0.1f);
            // The skip button is shown only on the first level of town 0, and it starts fully
            // transparent.
            skip_btn.visible = (m_LevelInfo.townLevelIndex == 0) && (m_LevelInfo.parentTown.townId == 0);
            skip_btn.alpha = 0f;
        }

        onUpdateRotationUIState(null);
        
        m_LevelStats = new LevelStatsVO();
        m_LevelStats.levelId = m_LevelInfo.uniqueLevelId;
        m_PlayerProgress.lastPlayedLevel = m_LevelInfo.uniqueLevelId;

        MissionService.instance.generateAllMissionsForLevelInfo(m_LevelInfo, levelProgress, true);

        // A level counts as a skirmish when a custom map is flagged as one or when the level is
        // survival.
        isSkirmish = (m_CustomMapLevelInfo != null && m_CustomMapLevelInfo.isSkirmish) || m_LevelInfo.isSurvival;
        m_LevelStats.lastWasSkirmish = isSkirmish;
        m_LevelStats.lastWasCustom = (m_CustomMapLevelInfo != null);
        if(isSkirmish) {
            // A skirmish runs one mission, the level's skirmishMission or a default behaviour
            // entry, with a fresh state.
            MissionStateVO missionState = new MissionStateVO();
            MissionEntryVO missionEntry =  m_LevelInfo.skirmishMission;
            if(missionEntry == null) {
                missionEntry = new MissionEntryVO();
                missionEntry.monoBehaviour = GameConstants.DEFAULT_ZNAKE_SKIRMISH_BEHAVIOUR;
            }
            MissionManagerBehaviour.instance.instanceMission(missionEntry, missionState);
        } else {

            // Null states or entries are logged and skipped. Primary missions are reset to
            // incomplete on every play, while completed secondary missions are skipped. A mission
            // that reports itself complete as soon as it is instanced is completed at once.
            List<MissionStateVO> missionStates = GameConfigComponent.instance.playerProgress.getAllActiveMissionsForLevel(m_LevelInfo.uniqueLevelId);
            for(int i=0; i<missionStates.Count; i++) {
                MissionStateVO missionState = missionStates[i];

                if(missionState == null) {
                    Debug.LogError("missionState null for missionStates index: " + i);
                    continue;
                }

                MissionEntryVO missionEntry =  missionState.getMissionEntry();

                if(missionEntry == null) {
                    Debug.LogError("missionEntry null for id: " + missionState.missionId);
                    continue;
                }

                if(missionEntry.isPrimary) {
                    missionState.completed = false;
                } else if( missionState.completed ){
                    continue;
                }

                MissionBehaviour mb = MissionManagerBehaviour.instance.instanceMission(missionEntry, missionState);
                if(mb == null) {
                    Debug.LogError("mission failed to instance for missionId: " + missionState.missionId + ", monoBehaviour:" + missionEntry.monoBehaviour);
                    continue;
                }
                if(mb.isCompleted()) {
                    mb.completeMission();
                }
            }
        }
		
		onUpdatePerks();
		onUpdateCoins();
        
        // Music from levelMusic wins; otherwise a string "music" entry in levelOptions is used.
        if(m_LevelInfo.levelMusic != null && !string.IsNullOrEmpty(m_LevelInfo.levelMusic)) { 
            GameSoundManager.instance.playMusic(m_LevelInfo.levelMusic);
        } else if(m_LevelInfo.levelOptions != null && m_LevelInfo.levelOptions.ContainsKey("music") && m_LevelInfo.levelOptions["music"] is string) {
            GameSoundManager.instance.playMusic(m_LevelInfo.levelOptions["music"] as string);
        }
        
        // Ensures the music starts unmuffled.
        setMusicMuffled(false);

        if(UniSWFProfilerGUI.instance) {
            UniSWFProfilerGUI.instance.enabled = true;
        }    

        Analytics.track(GameConstants.TRACK_LEVEL_PLAY,Tweener.Hash("levelId",m_LevelInfo.uniqueLevelId,"isCustom",m_CustomMapLevelInfo != null,"isSkirmish",isSkirmish));

        GamePerformanceMonitorBehaviour.instance.setPerfContext(new GamePerfStats(GameConstants.TRACK_GAMEPERF, "level:"+m_LevelInfo.uniqueLevelId,PerfSamppleContext.GamePlay),true);
        GamePerformanceMonitorBehaviour.instance.endLevelLoad(true);
        
        LoadingScreenComponent.instance.forceLoadingScreenTop();
        LoadingScreenComponent.instance.hideLoadingScreenModal(1f);
        // Same first-level-of-town-0 test as the skip button; swipe drag direction is only turned
        // off here, never back on.
        if(m_LevelInfo.townLevelIndex == 0 && m_LevelInfo.parentTown.townId == 0 ) {
			SwipeController.instance.enableSwipeDragDir =false;	
        }
		Debug.Log("SwipeController.instance.enableSwipeDragDir="+SwipeController.instance.enableSwipeDragDir);
		CongaUIController.instance.showZnakeMenu();
    }
}
