/*
 * Runs the in-level heads-up display: once OnAppReady is called it builds the HUD movie clip on
 * the overlay stage, sets up the level's missions, perk slots and music, and at level end it
 * records stats and hands them to the end-level screen. Update returns at once until OnAppReady
 * has set m_Ready; after that it drives the confirmation queue, perk hotkeys, Escape pause and
 * orientation changes. Transient overlays (banners, progress bars, event messages, letterbox,
 * start message, objective hint) go into named child containers, and several are removed by
 * tween-completion callbacks that first check a field still points to the same clip. Pausing runs
 * through requestGamePause, a coroutine and _setPaused, which flips PauseManager.g_GamePaused,
 * messages every GameObject and muffles the music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using pumpkin.tweener;
using pumpkin.ui;
using pumpkin.core.text;
using pumpkin.events;
using pumpkin.utils;
using pumpkin.analytics;
using Sprite = pumpkin.display.Sprite;

public class HUD : MonoBehaviour
{
	/// <summary>
	/// Chooses which labelled frame of the progress-bar clip addObjectiveProgressBar shows: Zombie
	/// goes to frame "zombie" and Simple goes to frame "simple".
	/// </summary>
	public enum HUDObjectiveProgressBarType
	{
		Zombie,
		Simple,
	}
	
	/// <summary>
	/// On first access this finds the scene's HUD and caches it in _instance. While no HUD exists
	/// it returns null, and every access searches the scene again.
	/// </summary>
	public static HUD instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(HUD)) as HUD;
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Pairs an overlay clip with its HUD. setModeOverlay keeps at most one of these in
	/// mode_container at a time.
	/// </summary>
	public class ModeOverlay
	{
		public MovieClip mc;
		public HUD hud;
	}
	
	/// <summary>
	/// Overlay model for a horizontal progress bar. addObjectiveProgressBar creates it and fills in
	/// the child references before any setter here is called.
	/// </summary>
	public class HUDObjectiveProgressBar : ModeOverlay
	{
		public TextField txt_count;
		public MovieClip icon;
		public float iconScale =1;
		public MovieClip progressBar;
		public TextField desc_txt;
		/// <summary>
		/// Fraction of the bar still hidden, from 0 (full) to 1 (empty). It goes slightly above 1
		/// when the value is below 1, because of the 0.2 offset in setWaveProgress.
		/// </summary>
		float m_WaveBarPos;
		/// <summary>
		/// Visible bar width in pixels. It sets both the clip rectangle and the full slide
		/// distance.
		/// </summary>
		float WAVE_PROGRESS_WIDTH = 728f;
		/// <summary>
		/// Last clamped value shown. Starting at -1 makes the first call redraw even when the value
		/// is 0.
		/// </summary>
		float m_LastProgress = -1;

		/// <summary>
		/// Slides the bar's first child left by the hidden fraction of WAVE_PROGRESS_WIDTH.
		/// Example: v 5 and total 10 give m_WaveBarPos 0.5 and x -364. Any non-zero lerpTime tweens
		/// over a fixed 2 seconds; only lerpTime 0 snaps the bar into place.
		/// </summary>
		public void setWaveProgress(float v, float total, float lerpTime = 1, bool showTotal = false)
		{
			// Clamp so the bar never moves past full.
			if (v > total)
			{
				v = total;
			}

			// A repeated value returns early, so the icon pulse plays only when the number
			// changes.
			if (v == m_LastProgress)
			{
				return;
			}
			m_LastProgress = v;
			// Values under 1 are lowered by 0.2 after m_LastProgress is stored. For example, v 0
			// with total 10 gives m_WaveBarPos 1.02 and x about -742.6, just past empty. The label
			// still shows 0 because (int)-0.2 truncates to 0.
			if (v < 1)
			{
				v -= 0.2f;
			}
			Sprite Wave_prog = progressBar.getChildAt<Sprite>(0);
			((pumpkin.display.DisplayObject)progressBar).clipRect = new Rect(0, -10, WAVE_PROGRESS_WIDTH, 100);
			float moveWaveTime = 2;
			// A total of 0 or less skips the division and leaves the bar fully empty, at x -728.
			if (total > 0)
			{
				m_WaveBarPos = 1-(v/total);
			}
			else
			{
				m_WaveBarPos = 1;
			}
			float moveDist = WAVE_PROGRESS_WIDTH*-m_WaveBarPos;
			if (showTotal)
			{
				txt_count.text = ((int)v).ToString() +"/"+total;
			}
			else
			{
				txt_count.text = ((int)v).ToString();
			}
			// Older tweens on the bar are removed in both branches, so an earlier slide can't
			// overwrite the new target.
			if (lerpTime == 0)
			{
				Tweener.removeTweens(Wave_prog);
				((pumpkin.display.DisplayObject)Wave_prog).x = moveDist;
			}
			else
			{
				Tweener.removeTweens(Wave_prog);
				Tweener.addTween(Wave_prog, Tweener.Hash("x", moveDist, "time", moveWaveTime));
			}
			// Pulse: the icon drops to 90% of iconScale and springs back with an elastic ease.
			// Removing tweens first keeps repeated pulses from stacking.
			Tweener.removeTweens(icon);
			((pumpkin.display.DisplayObject)icon).scaleX = iconScale*0.9f;
			((pumpkin.display.DisplayObject)icon).scaleY = iconScale*0.9f;
			Tweener.addTween(icon, Tweener.Hash("scaleY", iconScale, "scaleX", iconScale, "transition", "easeOutElastic"));
		}
		
		public void setDesc(string str)
		{
			desc_txt.text = Localization.t(str).ToUpper();
		}
		
		/// <summary>
		/// Clears HUD.currentProgress only if it is this bar. It always removes whichever overlay
		/// is active and hides the objective hint.
		/// </summary>
		public void close()
		{
			if (HUD.instance.currentProgress == this)
			{
				HUD.instance.currentProgress = null;
			}
			HUD.instance.setModeOverlay(null, 0);
			HUD.instance.clearObjectiveItemProgressHint();
		}
		
		/// <summary>
		/// Sets the base scale used by later pulses. Tweens are cancelled first so that a running
		/// pulse can't scale the icon back to the old value.
		/// </summary>
		public void setIconScale(float s)
		{
			Tweener.removeTweens(icon);
			iconScale = s;
			icon.scaleX = icon.scaleY = iconScale;
		}
	}
	
	/// <summary>
	/// One queued banner. time is how long it stays fully visible. started is set once its slide-in
	/// finishes, ending once an interrupt has begun fading it, and done once it has faded on its
	/// own.
	/// </summary>
	public class ConfirmQueueEntry
	{
		public MovieClip mc;
		public float time;
		public ConfirmPriority priority;
		public bool started;
		public bool done;
		public bool ending;
	}
	
	/// <summary>
	/// The priority of the banner already on screen decides whether a new one may cut it short:
	/// Normal banners can be interrupted, Important ones can't.
	/// </summary>
	public enum ConfirmPriority
	{
		Normal,
		Important,
	}
	
	public MovieClip screenMc;
	protected Sprite screenFade;
	protected MovieClip confirm_container;
	protected MovieClip mode_container;
	protected MovieClip feedback_confirm_container;
	protected MovieClip startmessage_confirm_container;
	protected MovieClip pause_btn;
	public MovieClip skip_btn;
	public MapLevelInfoVO m_LevelInfo;
	public LevelStatsVO m_LevelStats;
	public CustomMapLevelInfoVO m_CustomMapLevelInfo;
	protected HorizontalItemContainer slots_container;
	/// <summary>
	/// Keys 1 to 3 activate the perks in the first three children of the slot container, counted by
	/// display position.
	/// </summary>
	protected static KeyCode[] m_PerkActivateKeycodes = new KeyCode[]{
		KeyCode.Alpha1,
		KeyCode.Alpha2,
		KeyCode.Alpha3,
	};
	protected PlayerProgressVO m_PlayerProgress;
	protected Stage stage;
	/// <summary>
	/// Last seen adjustedZombieCount. Starting at -1 makes the first Update record the count.
	/// </summary>
	protected int lastZombieCount = -1;
	/// <summary>
	/// Time.time at Start; _showEndLevel uses it to compute the level time.
	/// </summary>
	protected float m_StartTime;
	public bool isSkirmish;
	protected MovieClip m_GeneriConfir;

	/// <summary>
	/// Copied into m_LevelStats.pickupsCollected at level end.
	/// </summary>
	public List<string> m_PickupsCollected = new List<string>();
	/// <summary>
	/// Banners waiting to be shown. addConfirmation trims the queue to one entry before adding, and
	/// processNextConfirm moves the front entry into activeConfirm.
	/// </summary>
	public List<ConfirmQueueEntry> confirmQueue = new List<ConfirmQueueEntry>();
	/// <summary>
	/// The banner currently in confirm_container, or null. A new banner is dequeued only while this
	/// is null.
	/// </summary>
	ConfirmQueueEntry activeConfirm;
	/// <summary>
	/// Copied to lastMinesDisarmed at level end.
	/// </summary>
	public int m_MinesDissarmed;
	protected DeviceOrientation m_LastDeviceOrientation;
	static HUD _instance;
	/// <summary>
	/// Set by OnAppReady. Update does nothing before then, because the stage and HUD clips it
	/// touches are not set up yet.
	/// </summary>
	protected bool m_Ready;
	public AudioClip[] audioPreloaders;
	/// <summary>
	/// Low-pass filter on the music object; setMusicMuffled fetches or adds it on first use.
	/// </summary>
	protected  AudioLowPassFilter  filter;
	public string[] civBarks;
	
	/// <summary>
	/// Runs before Start and OnAppReady. It switches game pausing off, lets the loading screen
	/// react to the level change, starts preloading shared assets and holds back analytics pushes
	/// until showEndLevel turns them on again.
	/// </summary>
	void Awake()
	{
		PauseManager.enableGamePause = false;
		if (LoadingScreenComponent.instance)
		{
			LoadingScreenComponent.instance.handleLevelChangeAwake();

		}
		preloadCommonSwf();

			if ((AnalyticsComponent.instance)){
					AnalyticsComponent.instance.setEnablePush(false);
				}else{
					Debug.LogWarning("AnalyticsComponent.instance ==null");
				}
		PauseManager.reset();
	}
	
	/// <summary>
	/// Builds screenFade, a black rectangle ten times the screen size in each direction, and adds
	/// it to the overlay stage hidden and fully transparent. fadeIn, fadeOut, the pause menu and
	/// unPauseGame all tween it.
	/// </summary>
	void Start()
	{
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		
		if (GameFontPatchesBehaviour.instance)
		{
			GameFontPatchesBehaviour.instance.applyAll();
		}
		screenFade = new Sprite();
		screenFade.graphics.drawSolidRectangle(Color.black, 0,0, Screen.width*10, Screen.height*10);
		((DisplayObjectContainer)MovieClipOverlayCameraBehaviour.instance.stage).addChild(screenFade);
		((pumpkin.display.DisplayObject)screenFade).visible = false;
		((pumpkin.display.DisplayObject)screenFade).alpha = 0;

		NarritiveSpeechBehaviour.g_SpeechEnabled = true;
		
		// Start keeping track of time
		m_StartTime = Time.time;

		if (AppleBannerView.instance)
		{
			AppleBannerView.instance.hideBanner();
		}
	}
	
	/// <summary>
	/// Starts loading the common SWFs and every sound in the listed effect groups ahead of use, and
	/// precaches the pickup sprite frames.
	/// </summary>
	void preloadCommonSwf()
	{
		foreach(string swfUri in new string[]
			{
				"swf/Zombies.swf",
				"swf/cutscenes/speech_bubble.swf",
				"swf/blood.swf",
				"swf/game_shared1.swf",
				"swf/items/pickups_1.swf",
				"swf/ui/game_hud.swf",
				"swf/mines.swf",
				"swf/ui/mission_icons.swf",
		})
		{
			MovieClipPlayer.preloadSWF(swfUri, true);
		}
		foreach(string sfx in new string[]{
			SfxConstants.SFX_CONFIRM_COMBO_X_2,
			SfxConstants.SFX_CONFIRM_COMBO_X_3,
			SfxConstants.SFX_CONFIRM_COMBO_X_4,
		})
		{
			GameSoundManager.instance.preloadSfx(sfx);
		}
		for(int i = 0; i < SfxConstants.SFX_ITEM_PICKUP_GUZZLE_LIST.Length; i++)
		{
			GameSoundManager.instance.preloadSfx(SfxConstants.SFX_ITEM_PICKUP_GUZZLE_LIST[i]);
		}
		for(int i = 0; i < SfxConstants.SFX_ZOMBIE_GROAN_HUMANS_AND_CHICKENS_ALL.Length; i++)
		{
			GameSoundManager.instance.preloadSfx(SfxConstants.SFX_ZOMBIE_GROAN_HUMANS_AND_CHICKENS_ALL[i]);
		}
		for(int i = 0; i < SfxConstants.SFX_HUMAN_PANIC_MALE_ALL.Length; i++)
		{
			GameSoundManager.instance.preloadSfx(SfxConstants.SFX_HUMAN_PANIC_MALE_ALL[i]);
		}	
		for(int i = 0; i < SfxConstants.SFX_HUMAN_PANIC_FEMALE_ALL.Length; i++)
		{
			GameSoundManager.instance.preloadSfx(SfxConstants.SFX_HUMAN_PANIC_FEMALE_ALL[i]);
		}
		for(int i = 0; i < SfxConstants.SFX_CONGA_DEATH_ALL.Length; i++)
		{
			GameSoundManager.instance.preloadSfx(SfxConstants.SFX_CONGA_DEATH_ALL[i]);
		}
		PickupBehaviour.precacheSpriteSheetFrames();
	}
	
	/// <summary>
	/// Raises screenFade to the top of its parent so it covers everything added since Start, then
	/// tweens it to opaque over 1 second. onComplete, if given, runs once it is fully black.
	/// </summary>
	public void fadeIn(TweenerObj.Callback onComplete=null)
	{
		screenFade.parent.setChildIndex(screenFade, screenFade.parent.numChildren-1);
		((pumpkin.display.DisplayObject)screenFade).visible = true;
		
		TweenerObj twn = Tweener.addTween(screenFade, Tweener.Hash("alpha",1, "time", 1));
		if (onComplete != null)
		{
			twn.OnComplete(onComplete);
		}
	}
	
	/// <summary>
	/// Only tweens alpha back to 0; screenFade stays visible, just transparent.
	/// </summary>
	public void fadeOut(TweenerObj.Callback onComplete=null)
	{
		TweenerObj twn = Tweener.addTween(screenFade, Tweener.Hash("alpha",0, "time", 1));
		if (onComplete != null)
		{
			twn.OnComplete(onComplete);
		}
	}
	/*
	 *  Stage is hopefull now ready for use
	 *  all cross references of instanced objects can be
	 *  obtained now, like the stage
	 */
	public virtual void OnAppReady()
	{
		// Everything below depends on the overlay stage, which is usable only from here on.
		// Setting m_Ready first lets Update start work on the next frame.
		m_Ready = true;
		GameSoundManager.instance.preloadOnly = !GameConfigVO.instance.gameSoundDynamicLoad;
		MovieClipOverlayCameraBehaviour.instance.enabled = GameConfigVO.instance.enableHUD;
		GameConfigVO.instance.applyRendererQuality(true);
		
		updateOrhtoSize(true);
		
		stage = MovieClipOverlayCameraBehaviour.instance.stage;

		MovieClipPlayer.registerGlobalLinkage(typeof(PerkSlotIcon));
		MovieClipPlayer.registerGlobalLinkage(typeof(StoreItemIcon));
		

		
		m_PlayerProgress = GameConfigComponent.instance.playerProgress;
		
		// HUD_MC must contain the named children looked up below; each getChildByName call relies
		// on those names.
		screenMc = new MovieClip(GameConstants.HUD_MC);
		stage.addChild(screenMc);
		// On a layout profile change, the skip button and objective hint visibility are applied
		// again.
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

		// One shared GenericConfirm clip. addGenericConfirmText rewrites its text and queues this
		// same instance every time.
		m_GeneriConfir = new MovieClip(GameConstants.HUD_SWF+":GenericConfirm");
		

		
		// Level options are either a custom map wrapping a MapLevelInfoVO or a MapLevelInfoVO
		// itself. Anything else leaves m_LevelInfo null, and a blank MapLevelInfoVO is used below.
		if (CoreApplication.instance.currentLevelOptions is CustomMapLevelInfoVO)
		{
			m_CustomMapLevelInfo = CoreApplication.instance.currentLevelOptions as CustomMapLevelInfoVO;
			m_LevelInfo = m_CustomMapLevelInfo.mapLevelInfo;
			Debug.Log("m_CustomMapLevelInfo="+m_CustomMapLevelInfo);
		}
		else
		{
			m_LevelInfo = CoreApplication.instance.currentLevelOptions as MapLevelInfoVO;
		}

		
		
		if (GameConfigComponent.instance == null)
		{
			Debug.Log("GameConfigComponent.instance===NULL");
			GameConfigComponent.instance = new GameConfigComponent();
		}
		
		if (m_LevelInfo == null)
		{
			m_LevelInfo = new MapLevelInfoVO();
		}
		// The play count in this level's progress record goes up by one on every load.
		LevelProgressVO levelProgress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(m_LevelInfo.uniqueLevelId, true);
		levelProgress.playCount++;

		if (skip_btn != null)
		{
			ScreenUtils.createButtonWithLabel(skip_btn,Localization.t("ID_HUD_SKIPTUTORIAL"), onSkipTutorial);
			ButtonUtils.autoFitButtonText(skip_btn, new Vector2(0,0), 0.1f);

			// The skip-tutorial button shows only on the first level of town 0 outside survival,
			// and it starts transparent.
			skip_btn.visible = m_LevelInfo.townLevelIndex == 0 && m_LevelInfo.parentTown.townId == 0 && m_LevelInfo.isSurvival == false;

			
			skip_btn.alpha = 0;
		}
		
		
		onUpdateRotationUIState();
		
		// Level stats
		m_LevelStats = new LevelStatsVO();
		m_LevelStats.levelId = m_LevelInfo.uniqueLevelId;
		
		{
			// lastPlayedLevel is updated as soon as the level loads, before any result exists.
			m_PlayerProgress.lastPlayedLevel = m_LevelInfo.uniqueLevelId;
		}
		
		MissionService.instance.generateAllMissionsForLevelInfo(m_LevelInfo, levelProgress);
		
		// A level counts as skirmish when it is a custom skirmish map or a survival level.
		// Skirmish levels run a single mission instead of the player's saved missions.
		isSkirmish = (m_CustomMapLevelInfo != null && m_CustomMapLevelInfo.isSkirmish) || m_LevelInfo.isSurvival;
		m_LevelStats.lastWasSkirmish = isSkirmish;
		m_LevelStats.lastWasCustom  = m_CustomMapLevelInfo != null;

		if(isSkirmish)
		{
			MissionStateVO misState = new MissionStateVO();
			// Uses the level's skirmishMission, or else a default entry running
			// DEFAULT_SKIRMISH_BEHAVIOUR; either way it gets a fresh state.
			MissionEntryVO missionEntry = m_LevelInfo.skirmishMission;
			if(missionEntry == null)
			{
				missionEntry = new MissionEntryVO();
				missionEntry.monoBehaviour = GameConstants.DEFAULT_SKIRMISH_BEHAVIOUR;
			}
			{
				MissionManagerBehaviour.instance.instanceMission(missionEntry, misState);
			}
		}
		else
		{
			List<MissionStateVO> activeMissions;
			activeMissions = GameConfigComponent.instance.playerProgress.getAllActiveMissionsForLevel(m_LevelInfo.uniqueLevelId);

			//instance the missions
			for(int i =0; i < activeMissions.Count; i++)
			{
				// A null state or mission entry is logged and skipped, so one bad record doesn't
				// stop the other missions.
				MissionStateVO missionState = activeMissions[i];
				if(missionState == null)
				{
					Debug.LogError("missionState null for missionStates index: " + i);
					continue;
				}
				MissionEntryVO missionEntry = missionState.getMissionEntry();
				if(missionEntry == null)
				{
					Debug.LogError("missionEntry null for id: " + missionState.missionId);
					continue;
				}
				// Primary missions are reset to not completed on every play so they run again.
				// Secondary missions that are already completed are not instanced.
				if (missionEntry.isPrimary)
				{
					missionState.completed = false;
				}
				else
				{
					if (missionState.completed)
					{
						continue;
					}
				}
				{
					MissionBehaviour missionObj = MissionManagerBehaviour.instance.instanceMission(missionEntry, missionState);
					if(missionObj == null)
					{
						Debug.LogError("mission failed to instance for missionId: " + missionState.missionId + ", monoBehaviour:"+missionEntry.monoBehaviour);
					}
					else
					{
						// A mission whose condition is already met when it loads is completed at
						// once.
						if(missionObj.isCompleted())
						{
							missionObj.completeMission();
						}
					}
				}
			}
		}
		
		onUpdatePerks();

		onUpdateCoins();
		
		// levelMusic wins. Otherwise a string "music" entry in levelOptions is used. With neither,
		// no music is started here.
		if(m_LevelInfo.levelMusic != null && !string.IsNullOrEmpty(m_LevelInfo.levelMusic))
		{
			GameSoundManager.instance.playMusic(m_LevelInfo.levelMusic);
		}
		else
		{
			if(m_LevelInfo.levelOptions != null && m_LevelInfo.levelOptions.ContainsKey("music") && m_LevelInfo.levelOptions["music"] is string)
			{
				GameSoundManager.instance.playMusic(m_LevelInfo.levelOptions["music"] as string);
			}
		}
		
		// Clears any pause muffling before play begins.
		setMusicMuffled(false);
		
		if(UniSWFProfilerGUI.instance)
		{
			UniSWFProfilerGUI.instance.enabled = true;
		}
		
		Analytics.track(GameConstants.TRACK_LEVEL_PLAY,
			Tweener.Hash(
				"levelId"		,	m_LevelInfo.uniqueLevelId,
				"isCustom"		,	m_CustomMapLevelInfo != null,
				"isSkirmish"	,	isSkirmish
				)
		);
		
		
		GamePerformanceMonitorBehaviour.instance.setPerfContext( new GamePerfStats(GameConstants.TRACK_GAMEPERF,"level:"+m_LevelInfo.uniqueLevelId,PerfSamppleContext.GamePlay),true);

		// End of loading: the loading screen is raised above the HUD and then hidden.
		GamePerformanceMonitorBehaviour.instance.endLevelLoad();
		LoadingScreenComponent.instance.forceLoadingScreenTop();
		LoadingScreenComponent.instance.hideLoadingScreenModal(1);
		
		// On the very first level, swipe-drag direction is turned off.
		if(m_LevelInfo.townLevelIndex == 0 && m_LevelInfo.parentTown.townId == 0)
		{
			SwipeController.instance.enableSwipeDragDir=false;
		}
		
		if (AchievementManager.instance != null)
		{
			AchievementManager.instance.gameStart();
		}
	}
	
	/// <summary>
	/// Handler for layout profile changes; setup also calls it once. It applies the same
	/// skip-button rule as OnAppReady and restores the objective hint's stored visibility.
	/// </summary>
	public void onUpdateRotationUIState(CEvent e=null)
	{
		if (skip_btn != null && m_LevelInfo != null)
		{
			skip_btn.visible = m_LevelInfo.townLevelIndex == 0 && m_LevelInfo.parentTown.townId == 0 && m_LevelInfo.isSurvival == false;

		}
		objective_hint.visible = objective_hint_visible;
	}
	
	public void Update()
	{
		if (!m_Ready)
		{
			return;
		}
		// Banners are dequeued only when none is active, so calling this every frame shows queued
		// banners one after another.
		processNextConfirm();
		
		if (GameDirector.instance.adjustedZombieCount != lastZombieCount)
		{
			lastZombieCount = GameDirector.instance.adjustedZombieCount;
		}
		
		// The ortho size is recomputed only when the reported device orientation changes.
		if (m_LastDeviceOrientation != Input.deviceOrientation)
		{
			m_LastDeviceOrientation= Input.deviceOrientation;
			updateOrhtoSize();
		}
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			requestGamePause();
		}
		
		if (slots_container != null && slots_container.mc != null)
		{
			// The loop stops after three children because only three hotkeys exist; the slot at
			// position i answers to key i+1.
			for(int i = 0; i < slots_container.mc.numChildren; i++)
			{
				if (i >= m_PerkActivateKeycodes.Length)
				{
					break;
				}
				PerkSlotIcon slotIcon = slots_container.mc.getChildAt(i) as PerkSlotIcon;
				if (slotIcon != null)
				{
					if (slotIcon.perkInstance != null && Input.GetKeyDown(m_PerkActivateKeycodes[i]))
					{
						if (slotIcon.perkInstance)
						{
							slotIcon.perkInstance.activate();
						}
					}
				}
			}
		}
		
		// The pause button follows, every frame, whether pausing is currently allowed.
		pause_btn.visible = PauseManager.enableGamePause;
		
		if (Input.GetKeyDown(KeyCode.N))
		{
			showObjectiveItemProgressHint(10, "swf/ui/mission_icons.swf:BurgerIcon");
		}
	}
	
	/// <summary>
	/// Picks the portrait or landscape default orthographic size from the current screen
	/// dimensions. A square screen counts as landscape.
	/// </summary>
	public void updateOrhtoSize(bool force=false)
	{
		if (Screen.width < Screen.height)
		{
			CameraFollowBehaivour.instance.setDefaultOrhto(GameConfigComponent.instance.gameConfig.defaultPortraitOrhSize);
		}
		else
		{
			CameraFollowBehaivour.instance.setDefaultOrhto(GameConfigComponent.instance.gameConfig.defaultLandscapeOrhSize);
		}
	}
	
	/// <summary>
	/// Rebuilds the perk slots from the player's loadout. Perk behaviours still attached to old
	/// icons are destroyed first, so a rebuild leaves no perk from the previous set.
	/// </summary>
	public void onUpdatePerks()
	{
		for(int i = 0; i < slots_container.numChildren; i++)
		{
			PerkSlotIcon slotIcon = slots_container.getChildAt(i) as PerkSlotIcon;
			if (slotIcon != null)
			{
				if (slotIcon.perkInstance != null)
				{
					Debug.LogError("Destory existing perk state");
					GameObject.Destroy(slotIcon.perkInstance);
				}
			}
		}
		
		slots_container.clear();
		// When the level disables perks, the slots stay empty.
		if (!m_LevelInfo.enablePerks)
		{
			return;
		}
		m_PlayerProgress.ensureLoadoutSlots();
		// Slots with no item, an unknown store item or a count of zero are skipped. slotId keeps
		// the loadout index, so after a skip it differs from the icon's display position, which
		// the number keys use.
		for(int i = 0; i < m_PlayerProgress.loadoutSlotsAvailable; i++)
		{
			StoreItemPurchasStateVO loadoutItem = m_PlayerProgress.getLoadoutSlot(i);
			if (loadoutItem == null)
			{
				continue;
			}
			StoreItemEntryVO storeEntry = StoreService.instance.getItem(loadoutItem.itemId);
			if (storeEntry == null )
			{
				continue;
			}
			if (loadoutItem.count <= 0)
			{
				continue;
			}
			PerkSlotIcon item = slots_container.addItem() as PerkSlotIcon;
			item.userData = i;
			item.slotId = i;
			item.container = slots_container;
			item.storeItem = storeEntry;
			item.itemIcon.count = 0;
			item.addEventListener(MouseEvent.CLICK, onEquipSlot);
			item.setBar(0);
			
			
			// The perk behaviour is tied to its icon. The icon's count shows how many of the item
			// the player owns.
			PerkBehaviour perkActive = PerkManagerBehaviour.instance.instancePerk(loadoutItem, item);
			item.perkInstance = perkActive;

			if(!string.IsNullOrEmpty(storeEntry.icon))
			{
				item.setInnerIcon(storeEntry.icon);
			}
			item.itemIcon.count = m_PlayerProgress.getPurchaseItemCount(storeEntry.name);
		}
		slots_container.layoutCenter();
	}
	
	public void onUpdateCoins()
	{
		
	}
	
	/// <summary>
	/// A slot click does nothing while the snake controller or its player input is disabled.
	/// </summary>
	void onEquipSlot(CEvent e)
	{
		PerkSlotIcon perkSlotIcon;

		perkSlotIcon = e.currentTarget as PerkSlotIcon;
		
		if (SnakeController.instance.enabled == false || SnakeController.instance.playerInputEnabled == false) {
						return;
				}
		
		if (perkSlotIcon.perkInstance)
		{
			
			perkSlotIcon.perkInstance.activate();
		}
	}
	
	/// <summary>
	/// Called by the pause button and, with no event, by OnApplicationPause. Only a click gets the
	/// bounce animation.
	/// </summary>
	public void onPause(CEvent e=null)
	{
		if (e!=null)
		{
			ButtonUtils.bounceAnim(e.currentTarget as MovieClip);
		}
		
		requestGamePause();
	}
	
	/// <summary>
	/// On a town's first level, skipping completes the active primary mission and unlocks the next
	/// level. Then the loading screen is shown, and when its tween ends the map menu loads with
	/// this level as lastLevelId.
	/// </summary>
	public void onSkipTutorial(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		
		
		if(m_LevelInfo.townLevelIndex == 0)
		{
			Debug.Log("Skipping tutorial mission");
			if(MissionManagerBehaviour.instance.activePrimaryMission)
			{
				MissionManagerBehaviour.instance.activePrimaryMission.completeMission();
			}
			m_LevelInfo.unlockNextLevel(true);
		}
		
		if (instance)
		{
			TweenerObj tw =LoadingScreenComponent.instance.showLevelLoading();
			if (ls == null)
			{
				// The callback is created once and kept in the static ls. It reads HUD.instance
				// when it runs instead of capturing this HUD.
				ls=delegate() {
					
					
					MenuOptionsVO opt = new MenuOptionsVO("map");
					opt.lastLevelId = HUD.instance.m_LevelInfo.uniqueLevelId;
					CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, opt);
				};
			}
			tw.OnComplete(ls);
		}
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
	}
	static TweenerObj.Callback ls;
	
	
	/// <summary>
	/// Runs once per HUD, because m_EndLevelActive blocks repeats. The end screen waits in a
	/// coroutine, while analytics pushes, sound loading and the achievement end call happen
	/// immediately.
	/// </summary>
	public void showEndLevel()
	{
		if (m_EndLevelActive)
		{
			return;
		}
		m_EndLevelActive = true;
		StartCoroutine(OnWaitToShowEndLevel());
		
		if((AnalyticsComponent.instance)){
			AnalyticsComponent.instance.setEnablePush(true);
		}
		
			if ((AnalyticsComponent.instance)){
					AnalyticsComponent.instance.setEnablePush(true);
				}else{
					Debug.LogWarning("AnalyticsComponent.instance ==null");
				}
		
		GameSoundManager.instance.preloadOnly = false;
		
		if (AchievementManager.instance != null)
		{
			AchievementManager.instance.gameEnd();
		}
	}
	
	
	/// <summary>
	/// Waits one frame, then, if the game is paused, waits out PauseManager.waitPaused before
	/// building the end screen.
	/// </summary>
	IEnumerator OnWaitToShowEndLevel()
	{
		yield return null;
		if (PauseManager.g_GamePaused)
		{
			yield return StartCoroutine(PauseManager.waitPaused());
		}
		_showEndLevel();
	}
	
	/// <summary>
	/// Restores render quality and normal time scale, requests a pause without the pause menu, then
	/// blocks further pause requests. Any open pause screen is closed before the snake controller
	/// is disabled.
	/// </summary>
	public void _showEndLevel()
	{
		GameConfigVO.instance.applyRendererQuality(false);
		SnakeController.instance.setTimeScale(1);
		requestGamePause(false);
		PauseManager.enableGamePause = false;
		
		
		Debug.Log("showEndLevel===============================");
		
		if (CongaUIController.instance.pauseScreenInstance && CongaUIController.instance.pauseScreenInstance.screenActive)
		{
			CongaUIController.instance.pauseScreenInstance.close();
		}
		
		SnakeController.instance.enabled = false;
		// Stored progress is read without creating it. If none exists, a new record for this level
		// is made and saved below.
		LevelProgressVO lp = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(m_LevelInfo.uniqueLevelId, false);
		if (lp == null)
		{
			lp = new LevelProgressVO();
			lp.levelId = m_LevelInfo.uniqueLevelId;
		}
		
		m_LevelStats.lengthAtEnd = GameDirector.instance.adjustedZombieCount;
		
		Debug.Log("GameDirector.instance.adjustedZombieCount="+GameDirector.instance.adjustedZombieCount+", "+GameDirector.instance.zombies.Count+", "+ZombieFollow.instance.zombieGOs.Count+", "+GameDirector.instance.additionalZombies);
		
		
		m_LevelStats.pickupsCollected = m_PickupsCollected.ToArray();
		
		// maxLength only ever grows, up to the final length.
		if (m_LevelStats.lengthAtEnd > m_LevelStats.maxLength)
		{
			m_LevelStats.maxLength = m_LevelStats.lengthAtEnd;
		}
		// Seconds elapsed since Start, truncated: 95.7 s is stored as 95.
		m_LevelStats.lastLevelTime = (uint)(Time.time - m_StartTime);
		m_LevelStats.lastMinesDisarmed = m_MinesDissarmed;
		GameConfigComponent.instance.playerProgress.setLevelProgressForLevelId(lp );
		
		// Collect stats regarding primary mission
		
		m_LevelStats.primaryMissionCompleted = false;
		
		
		// primaryMissionCompleted becomes true if any completed mission is primary and marked
		// completed.
		for(int i = 0; i < MissionManagerBehaviour.instance.completedMissions.Count; i++)
		{
			MissionStateVO ms = MissionManagerBehaviour.instance.completedMissions[i].missionState;
			
			MissionEntryVO me = ms.getMissionEntry();
			if(me == null)
			{
				continue;
			}
			
			if(me.isPrimary && ms.completed)
			{
				m_LevelStats.primaryMissionCompleted = true;
			}
		}
		
		if (lp.LastLevelStats == null)
		{
			lp.LastLevelStats = new LevelStatsVO();
		}
		
		// LastLevelStats first receives updateLastToTotalsTo. Then survival levels add this run's
		// time to totalSkirmishLevelTime, and the per-run fields are overwritten with this run's
		// values.
		m_LevelStats.updateLastToTotalsTo(lp.LastLevelStats);
		
		if (m_LevelInfo.isSurvival)
		{
			lp.LastLevelStats.totalSkirmishLevelTime += m_LevelStats.lastLevelTime;
		}
		
		lp.LastLevelStats.lastLevelTime = m_LevelStats.lastLevelTime;
		
		lp.LastLevelStats.lastLevelRetries = m_LevelStats.lastLevelRetries;
		
		lp.LastLevelStats.lastX2Combos = m_LevelStats.lastX2Combos;
		lp.LastLevelStats.lastX3Combos = m_LevelStats.lastX3Combos;
		lp.LastLevelStats.lastX4Combos = m_LevelStats.lastX4Combos;
		lp.LastLevelStats.lastMinesDisarmed = m_LevelStats.lastMinesDisarmed;
		
		CongaUIController.instance.showEndLevel(m_LevelInfo, m_LevelStats);
	}
	/// <summary>
	/// Queues a banner. The queue is first trimmed to one waiting entry, so with [A, B] waiting,
	/// adding C leaves [B, C]. If the active banner has already slid in, the new one may cut it
	/// short.
	/// </summary>
	void addConfirmation(MovieClip mc, float time, ConfirmPriority priority = ConfirmPriority.Normal, bool canInterrupt = true)
	{
		ConfirmQueueEntry entry = new ConfirmQueueEntry();
		entry.mc = mc;
		entry.time = time;
		entry.priority = priority;
		while(confirmQueue.Count > 1)
		{
			confirmQueue.RemoveAt(0);
		}
		confirmQueue.Add(entry);
		
		
		// For the two enum values, the active banner's priority replaces canInterrupt: Normal
		// always allows an interrupt and Important never does.
		if (activeConfirm != null)
		{

			if (activeConfirm.priority == ConfirmPriority.Normal)
			{
				canInterrupt = true;
			}
			
			if (activeConfirm.priority == ConfirmPriority.Important)
			{
				canInterrupt = false;
			}
			
			// A banner that is still sliding in is not interrupted; it runs its full cycle.
			if (activeConfirm.started)
			{
				if (canInterrupt)
				{
					// A second interrupt during the 0.2 s fade removes the banner at once.
					// Otherwise it fades over 0.2 s and is removed only if it is still the active
					// banner when the fade ends.
					if (activeConfirm.ending)
					{
						Tweener.removeTweens(activeConfirm.mc);
						confirm_container.removeChild(activeConfirm.mc);
						activeConfirm = null;
					}
					else
					{
						activeConfirm.ending = true;
						ConfirmQueueEntry endingConfirm = activeConfirm;
						Tweener.removeTweens(activeConfirm.mc);
						Tweener.addTween(activeConfirm.mc, Tweener.Hash(
							"alpha",
							0,
							"time",
							0.2f
							)).OnComplete(delegate() {
							if (activeConfirm == endingConfirm)
							{
								confirm_container.removeChild(endingConfirm.mc);
								activeConfirm = null;
							}
						});
						
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Shows the front banner. It starts one banner-height plus 20 above its slot, transparent, and
	/// slides and fades in over 0.5 s. It stays for its time, fades out over 1 s, and is then
	/// removed; clearing activeConfirm lets the next banner start.
	/// </summary>
	void processNextConfirm()
	{
		if (confirmQueue.Count == 0)
		{
			return;
		}
		
		if (activeConfirm != null)
		{
			return;
		}

		activeConfirm = confirmQueue[0];
		confirmQueue.RemoveAt(0);
		confirm_container.addChild(activeConfirm.mc);
		((pumpkin.display.DisplayObject)activeConfirm.mc).y = -((pumpkin.display.DisplayObject)activeConfirm.mc).height-20;
		((pumpkin.display.DisplayObject)activeConfirm.mc).alpha = 0;
		Tweener.removeTweens(activeConfirm.mc);
		Tweener.addTween(activeConfirm.mc, Tweener.Hash(
			"y",
			0,
			"alpha",
			1,
			"time",
			0.5f,
			"transition",
			Tweener.TransitionType.easeOutBack
			)).OnComplete(delegate() {
			activeConfirm.started = true;
			Tweener.addTween(activeConfirm.mc, Tweener.Hash(
				"delay",
				activeConfirm.time,
				"alpha",
				0,
				"time",
				1
				)).OnComplete(delegate() {
				activeConfirm.done = true;
				confirm_container.removeChild(activeConfirm.mc);
				activeConfirm = null;
			});
		});
	}
	
	/// <summary>
	/// Text starting with ID_ is treated as a localization key; other text is shown as given. Both
	/// are upper-cased.
	/// </summary>
	public void addGenericConfirmText(string msg, Color col, float time=1, ConfirmPriority priority = ConfirmPriority.Normal)
	{
		TextField tf = m_GeneriConfir.getChildByName<TextField>("txt");
		if (msg.StartsWith("ID_"))
		{
			msg = Localization.t(msg);
		}
		tf.text = msg.ToUpper();
		
		addConfirmation(m_GeneriConfir, time, priority);
	}
	
	public void addMissionCompleteConfirm(MissionEntryVO missionEntry, float time=3, ConfirmPriority priority = ConfirmPriority.Important)
	{
	}
	
	
	/// <summary>
	/// Replaces the active overlay. The old clip fades out and is removed when its fade ends;
	/// targetMc holds it because activeModeMc changes below. The new clip drops in from offsetY
	/// above, and confirm_container moves down by offsetY so banners sit below it. With null,
	/// banners return to y 0.
	/// </summary>
	public void setModeOverlay(ModeOverlay modeOverlay, float offsetY=0)
	{
		if (activeModeMc != null)
		{
			MovieClip targetMc = activeModeMc.mc;
			Tweener.addTween(activeModeMc.mc, Tweener.Hash("alpha", 0)).OnComplete(
				delegate () {
					mode_container.removeChild(targetMc);
				}
			);
			activeModeMcHeight = 0;
		}
		
		activeModeMc = modeOverlay;
		if (activeModeMc != null)
		{
			activeModeMcHeight = offsetY;
			activeModeMc.mc.y = -activeModeMcHeight;
			activeModeMc.mc.alpha = 0;
			mode_container.addChild(activeModeMc.mc);
			Tweener.addTween(activeModeMc.mc, Tweener.Hash("y", 0, "alpha", 1));
			Tweener.addTween(confirm_container, Tweener.Hash("y", activeModeMcHeight, "alpha", 1));
		}
		else
		{
			Tweener.addTween(confirm_container, Tweener.Hash("y", 0));
		}
	}
	
	public float activeModeConfirmOffset = 136.5f;
	public ModeOverlay activeModeMc;
	float activeModeMcHeight;
	HUDObjectiveProgressBar currentProgress;

	/// <summary>
	/// Replaces the current progress bar with a new one on the chosen frame, offset by the clip
	/// height plus 45. With setCurrent false the bar isn't kept in currentProgress, so the next
	/// call won't close it, though setModeOverlay still replaces it.
	/// </summary>
	public HUDObjectiveProgressBar addObjectiveProgressBar(string iconUri= null, HUDObjectiveProgressBarType progressBarType = HUDObjectiveProgressBarType.Zombie, bool setCurrent = true)
	{
		if (currentProgress != null)
		{
			currentProgress.close();
			currentProgress = null;
		}
		MovieClip progressMc = new MovieClip(GameConstants.HUD_PROGRESS_BAR_MC);
		
		
		progressMc.stop();
		
		if (progressBarType == HUDObjectiveProgressBarType.Zombie)
		{
			progressMc.gotoAndStop("zombie");
		}
		else if (progressBarType == HUDObjectiveProgressBarType.Simple)
		{
			progressMc.gotoAndStop("simple");
		}
		
		HUDObjectiveProgressBar model = new HUDObjectiveProgressBar();
		model.hud = this;
		model.mc = progressMc;
		setModeOverlay(model, model.mc.height+45);
		

		model.mc.stopAll();
		
		model.txt_count = progressMc.getChildByName<TextField>("txt_count");
		model.icon = progressMc.getChildByName<MovieClip>("icon");
		model.progressBar = progressMc.getChildByName<MovieClip>("progress");
		model.desc_txt= progressMc.getChildByName<TextField>("desc_txt");
		
		if (iconUri != null)
		{
			MovieClip newIcon = new MovieClip(iconUri);
			newIcon.stop();
			model.icon.addChild(newIcon);
		}
		// Initial draw: v 0, total 0 and lerp 0 snap the bar to empty (x -728) and show 0.
		model.setWaveProgress(0, 0, 0);
		
		if (setCurrent)
		{
			currentProgress = model;
		}
		
		return model;
	}
	
	MovieClip m_CurrentEventMsgMc;
	
	/// <summary>
	/// Plays a one-shot message clip in feedback_confirm_container, replacing a previous message
	/// still attached. With fadeIn it first fades in over 1 s. It then stays for time seconds and
	/// fades out, and the callback clears m_CurrentEventMsgMc only if no newer message has taken
	/// its place.
	/// </summary>
	public void addEventMessageAnim(string uri, float time=3, bool fadeIn= false)
	{
		if (m_CurrentEventMsgMc != null && m_CurrentEventMsgMc.parent != null)
		{
			feedback_confirm_container.removeChild(m_CurrentEventMsgMc);
			m_CurrentEventMsgMc = null;
		}
		
		MovieClip mc = new MovieClip(uri);
		feedback_confirm_container.addChild(mc);
		
		mc.looping = false;
		
		if (fadeIn)
		{
			mc.alpha=0;
			Tweener.addTween(mc, Tweener.Hash("time", 1, "alpha", 10)).OnComplete(delegate() {
				Tweener.addTween(mc, Tweener.Hash("delay", time, "alpha", 0)).OnComplete(delegate() {
					feedback_confirm_container.removeChild(mc);
					if (m_CurrentEventMsgMc == mc)
					{
						m_CurrentEventMsgMc = null;
					}
				});
			});
		}
		else
		{
			Tweener.addTween(mc, Tweener.Hash("delay", time, "alpha", 0)).OnComplete(delegate() {
				feedback_confirm_container.removeChild(mc);
				if (m_CurrentEventMsgMc == mc)
				{
					m_CurrentEventMsgMc = null;
				}
			});
		}
		
		
		
		m_CurrentEventMsgMc = mc;
	}
	
	/// <summary>
	/// Stored visibility of the hint; onUpdateRotationUIState applies it again after layout
	/// changes.
	/// </summary>
	public bool objective_hint_visible;
	protected MovieClip objective_hint;
	
	
	
	
	
	
	
	protected bool m_LetterBoxVisible = false;
	protected Sprite m_ScreenClickOverlay;
	protected Sprite m_LetterboxConfirm;
	protected MovieClip m_LetterBoxMc;
	MovieClip m_LetterBoxTop;
	MovieClip m_LetterBoxBottom;
	
	/// <summary>
	/// Showing creates the letterbox clip with an invisible 4024 by 4024 sprite above it, then
	/// slides both bars in over 1 s from 360.1 px beyond their layout positions; a top bar laid out
	/// at y 0 starts at -360.1. Hiding slides them back out and removes them when the bottom tween
	/// ends. A call that matches the current state does nothing.
	/// </summary>
	public void setLetterBox(bool setting)
	{
		float letterBoxOffset = 360.1f;
		float letterBoxTime = 1;
		
		if (setting && !m_LetterBoxVisible)
		{
			m_LetterBoxMc = new MovieClip("swf/ui/ui_shared_1.swf:LetterBox1");
			stage.addChild(m_LetterBoxMc);
			
			if (m_ScreenClickOverlay != null && m_ScreenClickOverlay.parent != null)
			{
				m_ScreenClickOverlay.parent.removeChild(m_ScreenClickOverlay);
			}
			m_ScreenClickOverlay = new Sprite();
			m_ScreenClickOverlay.graphics.drawSolidRectangle(Color.clear,0,0, 4024,4024);
			stage.addChild(m_ScreenClickOverlay);
			
			m_LetterBoxTop = m_LetterBoxMc.getChildByName<MovieClip>("top");
			m_LetterBoxBottom = m_LetterBoxMc.getChildByName<MovieClip>("bottom");
			
			MovieClipLayout mcLayout = m_LetterBoxMc.movieClipLayout;
			MovieClipLayout.PropsHashtable mcOrigLayout1 = mcLayout.getLayoutOriginalProps(m_LetterBoxTop);
			MovieClipLayout.PropsHashtable mcOrigLayout2 = mcLayout.getLayoutOriginalProps(m_LetterBoxBottom);
			
			
			m_LetterBoxTop.y = mcOrigLayout1.getFloat("y") - letterBoxOffset;
			Tweener.addTween(m_LetterBoxTop, Tweener.Hash("y", mcOrigLayout1.getFloat("y"), "time",letterBoxTime));
			
			m_LetterBoxBottom.y = mcOrigLayout2.getFloat("y") + letterBoxOffset;
			Tweener.addTween(m_LetterBoxBottom, Tweener.Hash("y", mcOrigLayout2.getFloat("y"), "time", letterBoxTime));
			m_LetterBoxVisible = setting;
		}
		else if (!setting && m_LetterBoxVisible)
		{
			if (m_LetterBoxMc != null)
			{
				MovieClip letterBoxMc = m_LetterBoxMc;
				m_LetterBoxTop = m_LetterBoxMc.getChildByName<MovieClip>("top");
				m_LetterBoxBottom = m_LetterBoxMc.getChildByName<MovieClip>("bottom");
				
				MovieClipLayout mcLayout = m_LetterBoxMc.movieClipLayout;
				MovieClipLayout.PropsHashtable mcOrigLayout1 = mcLayout.getLayoutOriginalProps(m_LetterBoxTop);
				MovieClipLayout.PropsHashtable mcOrigLayout2 = mcLayout.getLayoutOriginalProps(m_LetterBoxBottom);
				
				
				Tweener.addTween(m_LetterBoxTop, Tweener.Hash("y", mcOrigLayout1.getFloat("y") - letterBoxOffset, "time",letterBoxTime));
				Tweener.addTween(m_LetterBoxBottom, Tweener.Hash("y", mcOrigLayout2.getFloat("y") + letterBoxOffset, "time", letterBoxTime)).OnComplete( delegate () {
					removeLetterbox(letterBoxMc);
				});

				// A layout change during the slide-out removes the letterbox at once.
				m_LetterBoxMc.addEventListener("LayoutGUIProfileChange",delegate (CEvent e) {
					removeLetterbox(letterBoxMc);
				});

			}
			m_LetterBoxVisible = setting;
			
		}
	}
	
	/// <summary>
	/// Either hide path can call this, so it may run twice for one clip. The parent check makes the
	/// second call skip the stage removal.
	/// </summary>
	private void removeLetterbox(MovieClip letterBoxMc)
	{
		if (letterBoxMc.parent != null)
		{
			stage.removeChild(letterBoxMc);
		}
		// A letterbox shown again meanwhile stays, with its overlay.
		if (m_LetterBoxMc != letterBoxMc)
		{
			return;
		}
		if (m_ScreenClickOverlay != null && m_ScreenClickOverlay.parent != null)
		{
			m_ScreenClickOverlay.parent.removeChild(m_ScreenClickOverlay);
		}
		m_LetterBoxMc = null;
		m_LetterBoxBottom = null;
		m_LetterBoxTop = null;
		m_ScreenClickOverlay = null;
		m_LetterboxConfirm = null;
	}




	
	
	protected MovieClip m_StartMessage;
	/// <summary>
	/// Showing does nothing while a message exists. The joypad text is used only when a joypad is
	/// connected and has activity. Hiding clears m_StartMessage at once and fades the old clip out
	/// over 0.1 s before detaching it, so a new show can start during that fade.
	/// </summary>
	public void setStartMessageVisible(bool setting, bool tween=true)
	{
		if (setting)
		{
			if (m_StartMessage != null)
			{
				return;
			}
			m_StartMessage = new MovieClip(GameConstants.START_MESSAGE_SWF);
			TextField tf = m_StartMessage.getChildByName<TextField>("txt");
			
			if (PumpkinInputManager.instance.joyConnectedCount > 0 && PumpkinInputManager.instance.joyActivityCount > 0)
			{
				tf.text = Localization.t("ID_START_MESSAGE_JOYPAD");
			}
			else
			{
				tf.text = Localization.t("ID_START_MESSAGE");
			}
			
			startmessage_confirm_container.addChild(m_StartMessage);
			m_StartMessage.alpha = 0;
			Tweener.addTween(m_StartMessage, Tweener.Hash("alpha", 1, "time", 1));
		}
		else
		{
			MovieClip startMessage =m_StartMessage;
			
			if (startMessage != null)
			{
				Tweener.addTween(startMessage, Tweener.Hash("alpha", 0, "time", 0.1f)).OnComplete(delegate() {
					if (startMessage.parent != null)
					{
						startMessage.parent.removeChild(startMessage);
					}
				});
			}
			m_StartMessage = null;
	
		}
	}
	

	
	/// <summary>
	/// Frame 1 layout. The icon slot gets a fresh clip from iconMc, which also becomes
	/// currentObjectiveIcon, and the right text shows cnt.
	/// </summary>
	public void showObjectiveItemProgressHint(int cnt, string iconMc)
	{
		objective_hint.gotoAndStop(1);
		
		MovieClip swipe = objective_hint.getChildByName<MovieClip>("swipe");
		MovieClip icon  = objective_hint.getChildByName<MovieClip>("icon");

		

		icon.stopAll();
		icon.removeAllChildren();
		currentObjectiveIcon = new MovieClip(iconMc);
		icon.addChild(currentObjectiveIcon);
		
		TextField left_txt  = objective_hint.getChildByName<TextField>("left_txt");
		TextField right_txt  = objective_hint.getChildByName<TextField>("right_txt");
		
		
		left_txt.text = Localization.t("ID_HID_OBJECTIVE_ITEM_HINT_GUZZLE");
		right_txt.text = Localization.t("ID_HID_OBJECTIVE_ITEM_HINT_CNT", CoreApplication.Hash("cnt", cnt));

		_showObjectiveItemProgressHint();
	}

	/// <summary>
	/// Frame 2 layout, using only the left text. currentObjectiveIcon becomes an empty clip that is
	/// never added to the display list; being non-null, it lets showCurrentProgressObjectiveHint
	/// replay this hint.
	/// </summary>
	public void showObjectiveItemGoalHintStr(string hintStr)
	{
		objective_hint.gotoAndStop(2);
		
		TextField left_txt  = objective_hint.getChildByName<TextField>("left_txt");
		left_txt.text = Localization.t(hintStr).ToUpper();
		ButtonUtils.autoFitTextField(left_txt, new Vector2(0, 0), 0.1f);

		currentObjectiveIcon  = new MovieClip();
		
		_showObjectiveItemProgressHint();
	}

	/// <summary>
	/// Shared show animation. Tweens on the hint and the swipe are cancelled first, which also
	/// cancels a pending 5-second close, so each show restarts the timer. The swipe slides from x
	/// -1700 to 0 at alpha 0.61, while the texts and icon fade in with delays of 0.1, 0.2 and 0.3
	/// s.
	/// </summary>
	private void _showObjectiveItemProgressHint()
	{
		TextField left_txt  = objective_hint.getChildByName<TextField>("left_txt");
		TextField right_txt  = objective_hint.getChildByName<TextField>("right_txt");
		MovieClip swipe = objective_hint.getChildByName<MovieClip>("swipe");
		
		
		
		Tweener.removeTweens(objective_hint);
		Tweener.removeTweens(swipe);
		objective_hint.visible = objective_hint_visible = true;
		left_txt.alpha=0;
		if (currentObjectiveIcon != null)
		{
			currentObjectiveIcon.alpha=0;
		}

		if (right_txt != null)
		{
			right_txt.alpha=0;
		}

		
		swipe.x = -1700;
		swipe.alpha=0;
		
		Tweener.addTween(swipe, Tweener.Hash("alpha", 0.61f, "x", 0, "transition", Tweener.TransitionType.easeOutSine));
		Tweener.addTween(left_txt, Tweener.Hash("alpha", 1, "time", 0.5f, "delay", 0.1f, "transition", Tweener.TransitionType.easeOutBack));

		if (currentObjectiveIcon != null)
		{
			Tweener.addTween(currentObjectiveIcon, Tweener.Hash("alpha", 1, "time", 0.5f, "delay", 0.2f, "transition", Tweener.TransitionType.easeOutBack));
		}

		if (right_txt != null)
		{
			Tweener.addTween(right_txt, Tweener.Hash("alpha", 1, "time", 0.5f, "delay", 0.3f, "transition", Tweener.TransitionType.easeOutBack));
		}
		
		// A tween with no properties serves as a 5-second timer before closing.
		Tweener.addTween(objective_hint, Tweener.Hash(
			"time",
			5
			)).OnComplete(delegate() {
			closeObjectiveItemProgressHint();
		});
	}
	
	/// <summary>
	/// Fades each part out. The visibility flag is cleared only once the swipe has faded, or the
	/// whole hint if there is no swipe.
	/// </summary>
	public void closeObjectiveItemProgressHint()
	{
		TextField left_txt  = objective_hint.getChildByName<TextField>("left_txt");
		TextField right_txt  = objective_hint.getChildByName<TextField>("right_txt");
		MovieClip swipe = objective_hint.getChildByName<MovieClip>("swipe");
		
		
		if (left_txt != null)
		{
			Tweener.addTween(left_txt, Tweener.Hash("alpha", 0, "transition", Tweener.TransitionType.easeOutBack));
		}
		
		if (right_txt != null)
		{
			Tweener.addTween(right_txt, Tweener.Hash("alpha", 0, "transition", Tweener.TransitionType.easeOutBack));
		}
		
		if (currentObjectiveIcon != null)
		{
			Tweener.addTween(currentObjectiveIcon, Tweener.Hash("alpha", 0, "transition", Tweener.TransitionType.easeOutBack));
		}
		
		if (swipe != null)
		{
			Tweener.addTween(swipe, Tweener.Hash(
				"alpha",
				0
				)).OnComplete(delegate() {
				objective_hint.visible = objective_hint_visible = false;
			});
		}
		else
		{
			Tweener.addTween(objective_hint, Tweener.Hash(
				"alpha",
				0
				)).OnComplete(delegate() {
				objective_hint.visible = objective_hint_visible = false;
			});
		}
	}
	public MovieClip currentObjectiveIcon;
	
	/// <summary>
	/// Besides fading the hint, dropping currentObjectiveIcon makes
	/// showCurrentProgressObjectiveHint do nothing until a new hint is set.
	/// </summary>
	public void clearObjectiveItemProgressHint()
	{
		closeObjectiveItemProgressHint();
		currentObjectiveIcon = null;
	}
	
	public void showCurrentProgressObjectiveHint()
	{
		if (currentObjectiveIcon == null)
		{
			return;
		}
		_showObjectiveItemProgressHint();
	}
	
	/// <summary>
	/// Starts high so that the first hitTestInteractable call refreshes the cached bounds.
	/// </summary>
	protected int _hitTestInteractableOptimCnt = 9999;
	
	Rect hit_pause_btnCache;
	Rect slots_container_btnCache;
	Rect _tempGetBoundsRect = new Rect ();
	
	
	/// <summary>
	/// Reports whether a stage position lies over the pause button or the perk slots. Bounds are
	/// refreshed every 30 calls and reused in between, so a moved button is noticed up to 29 calls
	/// late. Rect is a struct, so each cache keeps its own copy. When HUD hit testing is off in
	/// config it returns false, but the cache still refreshes.
	/// </summary>
	public bool hitTestInteractable(Vector2 pos)
	{
		_hitTestInteractableOptimCnt++;
		if (_hitTestInteractableOptimCnt >= 30)
		{
			_hitTestInteractableOptimCnt = 0;
			if (pause_btn != null)
			{
				pause_btn.getBoundsRef(pause_btn.stage, ref _tempGetBoundsRect);
				hit_pause_btnCache = _tempGetBoundsRect;
			}
			
			if (slots_container != null && slots_container.mc != null && slots_container.mc.stage != null)
			{
				slots_container.mc.getBoundsRef(slots_container.mc.stage, ref _tempGetBoundsRect);
				slots_container_btnCache = _tempGetBoundsRect;
			}
		}
		
		if (!GameConfigVO.instance.enableSwipHUDHitTesting)
		{
			return false;
		}
		
		
		if (hit_pause_btnCache.Contains(pos))
		{
			return true;
		}
		
		
		if (slots_container_btnCache.Contains(pos))
		{
			return true;
		}
		return false;
	}
	
	bool m_EndLevelActive = false;
	
	/// <summary>
	/// Unity calls this when the application is paused. It takes the same path as the pause button,
	/// so the pause menu is shown.
	/// </summary>
	public void OnApplicationPause (bool paused)
	{
		if (paused)
		{
			onPause();
		}
	}
	
	/// <summary>
	/// Ignored while pausing is disallowed or the game is already paused. Otherwise it restarts the
	/// coroutine that applies the pause.
	/// </summary>
	public void requestGamePause(bool showPasueMenu=true)
	{
		if (!PauseManager.enableGamePause)
		{
			Debug.Log("Pause not allowed");
			return;
		}
		if (PauseManager.g_GamePaused)
		{
			Debug.Log("Already paused");
			return ;
		}
		StopCoroutine("OnWaitForValidPause");
		StartCoroutine(OnWaitForValidPause(1, showPasueMenu));
	}
	
	/// <summary>
	/// Cancels a pending pause. If the game is paused, it fades screenFade out over 1 s and resumes
	/// only when the fade ends.
	/// </summary>
	public void unPauseGame()
	{
		StopCoroutine("OnWaitForValidPause");
		if (!PauseManager.g_GamePaused)
		{
			return ;
		}
		
		TweenerObj tw = Tweener.addTween(screenFade, Tweener.Hash("alpha", 0, "time", 1));
		tw.OnComplete(delegate() {
			((pumpkin.display.DisplayObject)screenFade).visible = false;
			_setPaused(false);
		});
	}
	
	/// <summary>
	/// Loops until the game is paused. After each frame it tries _setPaused(true); when that
	/// changes the state, the menu step follows and the loop ends at its next check. Once the
	/// timeout has passed, the break check is skipped but the same attempt is made.
	/// </summary>
	IEnumerator OnWaitForValidPause(float timeout, bool showPasueMenu)
	{
		float startTime = Time.time;
		
		while (!PauseManager.g_GamePaused)
		{
			
			yield return null;
			if (Time.time-startTime > timeout)
			{
				if (_setPaused(true)){
					onGotValidPauseYield(showPasueMenu);
				}
			}
			else
			{
				if (PauseManager.g_GamePaused)
				{
					break;
				}
				if (_setPaused(true)){
					onGotValidPauseYield(showPasueMenu);
				}
				
			}
		}
	}
	
	
	/// <summary>
	/// With the menu, screenFade is raised to the top and dimmed to 0.75 over 1 s, then the pause
	/// screen opens with a click sound.
	/// </summary>
	private void onGotValidPauseYield(bool showPasueMenu)
	{
		
		_setPaused(true);
		if (showPasueMenu)
		{
			((pumpkin.display.DisplayObject)screenFade).visible = true;
			((pumpkin.display.DisplayObject)screenFade).parent.setChildIndex(screenFade, ((pumpkin.display.DisplayObject)screenFade).parent.numChildren-1);
			Tweener.addTween(screenFade, Tweener.Hash("alpha",0.75f, "time", 1));
			
			
			CongaUIController.instance.showPauseScreen(m_LevelInfo);
			GameSoundManager.instance.playSfx(SfxConstants.SFX_HUD_PAUSE_BTN_CLICK1);
		}
		
	}
	/// <summary>
	/// Returns false, and does nothing, when the state already matches. Otherwise it sends
	/// OnPauseGame or OnResumeGame to every active GameObject found, with receivers optional. It
	/// then muffles or unmuffles the music, clears the swipe samples and sets the swipe controller
	/// to ignore 4 frames.
	/// </summary>
	protected bool _setPaused(bool setting)
	{
		if (PauseManager.g_GamePaused == setting)
		{
			return false;
		}
		PauseManager.g_GamePaused = setting;
		
		Object[] objects =  Object.FindObjectsOfType(typeof (GameObject));
		foreach(Object obj in objects)
		{
			GameObject go = (GameObject)obj;
			
			if (setting)
			{
				go.SendMessage("OnPauseGame",SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				go.SendMessage("OnResumeGame",SendMessageOptions.DontRequireReceiver);
			}
		}
		
		
		setMusicMuffled(setting);
		
		SwipeController.instance.samplePoints.Clear();
		SwipeController.instance.ignoreFrames = 4;
		
		return true;
	}
	
	/// <summary>
	/// Does nothing unless config enables it and music exists. The filter is fetched or added once
	/// and starts at the pause cutoff. On a change of state it is enabled or disabled at once, and
	/// FadeLowPass moves the cutoff toward 5000 on resume or toward the pause cutoff on pause.
	/// Stopping the running fade first keeps two fades from overlapping.
	/// </summary>
	public void setMusicMuffled(bool setting)
	{
		if (GameConfigVO.instance.enablePauseLowPassFilter)
		{
			if (GameSoundManager.instance.music)
			{
				if (!filter)
				{
					filter =  GameSoundManager.instance.music.gameObject.GetComponent<AudioLowPassFilter>();
					if (!filter)
					{
						filter = GameSoundManager.instance.music.gameObject.AddComponent<AudioLowPassFilter>();
					}
					filter.cutoffFrequency = GameConfigVO.instance.pauseLowPassFilter;
				}
				
				if (filter.enabled != setting)
				{
					filter.enabled = setting;
					
					StopCoroutine("FadeLowPass");
					StartCoroutine("FadeLowPass", setting==false?5000f:GameConfigVO.instance.pauseLowPassFilter);
				}
			}
		}
	}
	
	/// <summary>
	/// Ends early if the filter is gone. The fade starts from the filter's current cutoff, so a
	/// fade that replaces an interrupted one continues from wherever that one stopped.
	/// </summary>
	IEnumerator FadeLowPass(float target)
	{
		if (!filter)
		{
			yield break;
		}
		float from = filter.cutoffFrequency;
		float t = 0;
		
		
		// Runs until t reaches 1 and is clamped to exactly 1, so the final iteration always writes
		// the target cutoff. At 0.35 per second the fade takes about 2.9 seconds of scaled time;
		// if the time scale is zero, t never advances and the loop keeps yielding.
		while (t < 1.0  )
		{
			if (!filter)
			{
				yield break;
			}
			yield return new WaitForEndOfFrame ();
			t += Time.deltaTime * 0.35f;
			
			if (t > 1)
			{
				t = 1;
			}
			filter.cutoffFrequency = Mathf.Lerp (from, target, t);
		}
		
		
	}
}
