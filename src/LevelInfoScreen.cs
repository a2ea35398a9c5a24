/*
 * Shows a modal panel for one map level: its title, day number, perk loadout slots, active
 * missions and side buttons, and lets the player start the level or open the stats, skirmish or
 * store screens. Awake builds the clip tree and wires the buttons. onActive slides the panel in
 * and, when m_LevelInfo is set, calls setLevelInfo to fill it. Tapping a slot opens the store,
 * whose perk callbacks write the slot, set pingSlotIdOnAwake and re-add this screen. Holding a
 * slot for three seconds is caught in Update through m_ClearSlotId and empties the slot, and
 * m_IgnoreNextEquip swallows the click that follows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Tweener = pumpkin.tweener.Tweener;
using Localization = pumpkin.core.text.Localization;
using TweenerVO = pumpkin.tweener.TweenerVO;
using TweenerObj = pumpkin.tweener.TweenerObj;
using pumpkin.analytics;
using pumpkin.events;
using pumpkin.ui;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;

public class LevelInfoScreen : CongaUIScreen
{
	private MovieClip play_btn;
	private MovieClip back_btn;
	private MovieClip starrating;
	private MovieClip fb_btn;
	private MovieClip tw_btn;
	private HorizontalItemContainer loadout_container;
	private MovieClip btn_stats;
	private MovieClip btn_skirmish;
	private MovieClip btn_gamecenter;


	/// <summary>
	/// The level on show. onActive re-applies it through setLevelInfo on every activation, and the
	/// play, stats, skirmish and analytics calls read it.
	/// </summary>
	public MapLevelInfoVO m_LevelInfo;
	/// <summary>
	/// Authored position of the day container, captured on the first setLevelInfo call together
	/// with its bounds. Later calls recentre the digits from this spot rather than from an already
	/// shifted one.
	/// </summary>
	private Vector2 day_container_pos;

	public LevelInfoScreen()
	{
	}

	public virtual void Awake()
	{
		_createLocalFade();

		// Preload some general stuff
		MovieClipPlayer.registerGlobalLinkage(typeof(PerkSlotIcon));
		MovieClipPlayer.registerGlobalLinkage(typeof(StoreItemIcon));
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);

		screen = new MovieClip(GameConstants.LEVELINFO_MC);
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);
		inner = screen.getChildByName<MovieClip>("inner");
		mcl = screen.movieClipLayout;
		MovieClipLayoutUtils.cacheScreenOriginalProps(inner);

		back_btn = inner.getChildByName<MovieClip>("back_btn");
		play_btn = inner.getChildByName<MovieClip>("play_btn");
		loadout_container = new HorizontalItemContainer(inner.getChildByName<MovieClip>("loadout_container"));
		loadout_container.padding = -25;
	
		ScreenUtils.createButtonWithLabel(back_btn, "X", onBack);
		ScreenUtils.createButtonWithLabel(play_btn, Localization.t("ID_LEVELINFO_PLAY"), onPlay);

		fb_btn = inner.getChildByName<MovieClip>("fb_btn");
		tw_btn = inner.getChildByName<MovieClip>("tw_btn");
		btn_stats = inner.getChildByName<MovieClip>("btn_stats");
		btn_skirmish = inner.getChildByName<MovieClip>("btn_skirmish");
		btn_gamecenter = inner.getChildByName<MovieClip>("btn_gamecenter");

		ScreenUtils.createButton(fb_btn, onFacebookShareLevel);
		ScreenUtils.createButton(tw_btn, onTwitterShareLevel);
		ScreenUtils.createButton(btn_stats, onStats);
		ScreenUtils.createButton(btn_skirmish, onSkirmish);
		ScreenUtils.createButton(btn_gamecenter, onGameCenter);

	}



	public override void onActive()
	{
		base.localFadeIn(null, 0.7f, true);

		screen.parent.setChildIndex(screen, screen.parent.numChildren - 1);

		screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));

		// Rebuilt on each activation with play_btn as the default. setLevelInfo adds every slot's
		// add_btn to this manager's buttons, so the manager is created before the setLevelInfo
		// call below.
		interactionManager = new ScreenAutoDirInteractionManager(inner, "play_btn", new string[] {
			"play_btn",
			"fb_btn",
			"tw_btn",
			"back_btn"
		});
		interactionManager.enabled = true;

		Tweener.removeTweens(inner);
		// The tween target is the current y, taken before y is pushed below the screen, so inner
		// slides up from off screen back to its resting place.
		Tweener.addTween(inner, Tweener.Hash(
			"y", inner.y,
			"alpha", 1,
			"time", 0.75f,
			"transition", Tweener.TransitionType.easeInOutCubic,
			"delay", 0
		));
		inner.y = Screen.height + mcl.localScreenSize.y;
		inner.alpha = 1;
		screen.visible = true;

		GameButtonTweens.facebookButtonRight(fb_btn, "ID_SOCIAL_LEVELINFO_FB", CoreApplication.Hash("levelInfo", m_LevelInfo));
		GameButtonTweens.twitterButtonRight(tw_btn, "ID_SOCIAL_LEVELINFO_TW", CoreApplication.Hash("levelInfo", m_LevelInfo));

		GameButtonTweens.levelInfoButtonRightTween(btn_stats, 1f);
		GameButtonTweens.levelInfoButtonRightTween(btn_skirmish, 2.5f - 0.5f);
		GameButtonTweens.levelInfoButtonRightTween(btn_gamecenter, 1.5f);

		// Not implemented
		btn_gamecenter.visible = false;

		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELINFO_SLIDE_IN1);
		// Clears any pending long-press so that a press started during an earlier showing cannot
		// empty a slot after reopening.
		m_ClearSlotId = -1;
		m_IgnoreNextEquip = false;

		// Set by the store callbacks in onEquipSlot and consumed once here, reset to -1 before
		// use. The matching icon starts at 0.9 scale and springs back to 1 after a one-second
		// delay.
		if (pingSlotIdOnAwake != -1)
		{
			int slotId = pingSlotIdOnAwake;
			pingSlotIdOnAwake = -1;
			StoreItemIcon item = loadout_container.getItem(slotId) as StoreItemIcon;
			if (item != null)
			{
				item.scaleX = item.scaleY = 0.9f;
				Tweener.addTween(item, Tweener.Hash(
					"delay", 1,
					"scaleX", 1,
					"scaleY", 1,
					"transition", "easeOutElastic"
				));
			}
		}

		if (m_LevelInfo != null)
		{
			setLevelInfo(m_LevelInfo);
		}

		// Runs after setLevelInfo, by which point the slot add buttons have been appended to the
		// manager.
		interactionManager.setDefaultSelection(false);

		if (m_LevelInfo != null)
		{
			Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", GetType().Name, "levelId", m_LevelInfo.uniqueLevelId));
		}
	}

	public override void onClose()
	{
		base.localFadeOut();

		Tweener.removeTweens(inner);
		// The modal is closed only in the completion callback, so the panel stays in place until
		// the slide-out finishes.
		Tweener.addTween(inner, Tweener.Hash(
			"y", Screen.height + mcl.localScreenSize.y,
			"alpha", 0,
			"time", 0.5f,
			"transition", Tweener.TransitionType.easeInOutCubic,
			"delay", 0
		)).OnComplete(delegate ()
		{
			screen.visible = false;
			CongaUIController.instance.closeModalScreen(this);
		});

		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELINFO_SLIDE_OUT1);
		m_ClearSlotId = -1;
		m_IgnoreNextEquip = false;
	}

	/// <summary>
	/// Starts the slide-out and the level at the same moment, without waiting for the tween or
	/// closing the modal here.
	/// </summary>
	private void onPlay(CEvent e)
	{
		Tweener.removeTweens(inner);
		Tweener.addTween(inner, Tweener.Hash(
			"y", Screen.height + mcl.localScreenSize.y,
			"alpha", 0,
			"time", 0.5f,
			"transition", Tweener.TransitionType.easeInOutCubic,
			"delay", 0
		));

		CongaUIController.instance.playMapLevel(m_LevelInfo);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_PLAY_LEVEL_CLICK);
	}

	private void onFacebookShareLevel(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_CLICK1);
	}

	private void onTwitterShareLevel(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
	}

	private void onStats(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		var screen = CongaUIController.instance.showStatsScreen();
		screen.setLevelInfo(m_LevelInfo);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
	}

	private void onSkirmish(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		var screen = CongaUIController.instance.showLevelSkirmishScreen();
		screen.setLevelInfo(m_LevelInfo);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
	}

	private void onBack(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		CongaUIController.instance.closeModalScreen(this);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
	}

	/// <summary>
	/// Fills every part of the panel from levelInfo and the player's progress: title, day digits,
	/// loadout icons, mission rows and the visibility of the side buttons. The call may repeat for
	/// the same screen, so each part is reset before it is filled.
	/// </summary>
	public void setLevelInfo(MapLevelInfoVO levelInfo)
	{
		m_LevelInfo = levelInfo;
		PlayerProgressVO progress = GameConfigComponent.instance.playerProgress;

		TextField title = inner.getChildByName<TextField>("title_txt");
		title.text = "" + levelInfo.displayName;
		ButtonUtils.autoFitTextField(title, new Vector2(0, 0), 0.1f);

		MovieClip day_container = inner.getChildByName<MovieClip>("day_container");
		inner.stopAll();

		// On the first call only, caches the container's bounds before any digit frame changes.
		// Later calls measure against this cached rect.
		if (day_container.userData == null)
		{
			day_container.userData = day_container.getBounds(day_container.parent).rect;
			day_container_pos.x = day_container.x;
			day_container_pos.y = day_container.y;
		}


		Rect day_container_rect = (Rect)day_container.userData;

		MovieClip num_0 = day_container.getChildByName<MovieClip>("num_0");
		MovieClip num_1 = day_container.getChildByName<MovieClip>("num_1");
		// Day number is shown as up to two digit clips whose frame n+1 shows digit n, e.g. day 27
		// gives tens=2, units=7 so num_0 shows frame 3 and num_1 frame 8. Days of 100 or more give tens
		// above 9 and would ask for a frame past the digit clips.
		int tens = Mathf.FloorToInt(levelInfo.dayNumber / 10.0f);
		int units = levelInfo.dayNumber % 10;

		// Days 0 to 9 show only num_0. For example, day 7 sets num_0 to frame 8 and hides num_1.
		if (tens <= 0)
		{
			num_1.visible = false;
			num_0.gotoAndStop(units + 1);
		}
		else
		{
			num_1.visible = true;
			num_0.gotoAndStop(tens + 1);
			num_1.gotoAndStop(units + 1);
		}

		Rect day_container_rect_2 = day_container.getBounds(day_container.parent).rect;
		// Half the change in width, which keeps the digits centred on the original centre. If the
		// cached width is 100 and the single-digit width is 60, diffX is 20 and the container
		// moves 20 to the right.
		float diffX = (day_container_rect.width - day_container_rect_2.width)/2;

		day_container.x = day_container_pos.x + diffX;
		day_container.y = day_container_pos.y;

		Tweener.removeTweens(day_container);
		Tweener.addTween(day_container, Tweener.Hash(
			"y", day_container.y,
			"alpha", 1,
			"time", 0.75f,
			"transition", Tweener.TransitionType.easeInOutCubic,
			"delay", 0.5f
		));
		day_container.alpha = 0;
		// Starts above the top of the screen and drops to the y captured in the tween after a 0.5
		// second delay.
		day_container.y = -(Screen.height + 250);

		var levelProgress = progress.getLevelProgressForLevelId(m_LevelInfo.uniqueLevelId, true);

		// Loadout
		loadout_container.clear();
		progress.ensureLoadoutSlots();
		// Creates one icon per available slot but stops before index MAX_LOADOUT_SLOTS - 1, so at
		// most MAX_LOADOUT_SLOTS - 1 icons appear. Each icon keeps its slot index in userData,
		// which the press handlers read.
		for (int i = 0; i < progress.loadoutSlotsAvailable; i++)
		{
			// Add custom icons
			if (i >= GameConstants.MAX_LOADOUT_SLOTS - 1)
				break; // Temp

			StoreItemIcon icon = loadout_container.addItem() as StoreItemIcon;
			if (icon == null)
			{
				Debug.Log("OOp failed to get storeitem");
				continue;
			}

			icon.gotoAndStop(2); // Locked
			icon.userData = i;
			icon.count = 0;
			icon.addEventListener(MouseEvent.CLICK, onEquipSlot);
			icon.addEventListener(MouseEvent.MOUSE_DOWN, onEquipSlotDown);

			var add_btn = icon.getChildByName<MovieClip>("add_btn");
			if (add_btn != null)
			{
				add_btn.stop();
				interactionManager.buttons.Add(add_btn);
			}



			// An empty slot, a slot with zero count or an unknown store item leaves the icon on
			// its locked frame. The shown count comes from the purchase count under the item's
			// name, not from the slot's own count.
			var loadoutSlotPerk = progress.getLoadoutSlot(i);
			if (loadoutSlotPerk == null || loadoutSlotPerk.count <= 0)
				continue;
			
			var storeItem = StoreService.instance.getItem(loadoutSlotPerk.itemId);
			if (storeItem == null)
				continue;

			if (!String.IsNullOrEmpty(storeItem.icon))
			{
				icon.setIcon(storeItem.icon);
				icon.count = progress.getPurchaseItemCount(storeItem.name);
			}
		}
		loadout_container.layoutCenter();

		// Missions
		MissionService.instance.generateAllMissionsForLevelInfo(m_LevelInfo, levelProgress, true);

		// All eight rows are blanked with null first. Active missions then fill rows from m0
		// upward, capped at MAX_ACTIVE_MISSIONS, and the remaining rows stay blank.
		for (int i = 0; i < 8; i++)
		{
			MissionContainerHelper.setMissionInfoRow(inner, "m" + i, null, i);
		}

		// Level missions
		int index = 0;
		List<MissionStateVO> availableMissions = GameConfigComponent.instance.playerProgress.getAllActiveMissionsForLevel(m_LevelInfo.uniqueLevelId);
		for (int i = 0; i < availableMissions.Count; i++)
		{
			MissionStateVO mission = availableMissions[i];
			if (index >= GameConstants.MAX_ACTIVE_MISSIONS)
				break;
			MissionContainerHelper.setMissionInfoRow(inner, "m" + index++, mission, i);
		}

		// Buttons
		if (levelProgress.playCount > 0)
		{
			btn_stats.visible = true;
			GameButtonTweens.levelInfoButtonRightTween(btn_stats, 0.1f);
		}
		else
		{
			btn_stats.visible = false;
		}

		if (GameConfigVO.instance.globalEnableSkirmishAllLevels)
		{
			btn_skirmish.visible = true;
			GameButtonTweens.levelInfoButtonRightTween(btn_skirmish, 0f);
		}
		else
		{
			btn_skirmish.visible = false;
		}

		// Hidden by default and shown only when Game Center is available and score submission is
		// enabled in config.
		btn_gamecenter.visible = false;
		if (GameConfigComponent.instance.gameCenterAvailable && GameConfigVO.instance.enableGamecenterSubmitScore)
		{
			btn_gamecenter.visible = true; 
		}
	}


	/// <summary>
	/// Long-press detection for loadout slots. Once three seconds of Time.timeSinceLevelLoad have
	/// passed since onEquipSlotDown, the slot is cleared in progress and its icon is reset to frame
	/// 2 with no icon and a zero count. Nothing happens while the screen is inactive.
	/// </summary>
	public override void Update()
	{
		base.Update();

		if (!screenActive)
			return;

		// HACK: Test resetting loadout is perks are missing.

		if (m_ClearSlotId != -1 && Time.timeSinceLevelLoad - m_ClearSlotDownTime >= 3)
		{
			// The id is copied and the field reset first, so each press clears its slot once.
			int slotId = m_ClearSlotId;
			m_ClearSlotId = -1;
			GameConfigComponent.instance.playerProgress.setLoadoutSlot(slotId, null);

			// Reset only visible one
			StoreItemIcon icon = loadout_container.getItem(slotId) as StoreItemIcon;
			if (icon != null)
			{
				icon.gotoAndStop(2);
				icon.setIcon(null);
				icon.count = 0;
				ButtonUtils.bounceAnim(icon);
			}

			m_IgnoreNextEquip = true; // Hack for some reason onEquipSlot triggers at the same time too..
		}
	}

	/// <summary>
	/// Recorded on the same clock that Update compares against.
	/// </summary>
	private float m_ClearSlotDownTime;
	private int m_ClearSlotId = -1;
	/// <summary>
	/// Only records which slot was pressed and when. Update decides whether the hold lasted long
	/// enough, and nothing here cancels it on release.
	/// </summary>
	protected void onEquipSlotDown(CEvent e)
	{
		MovieClip icon = e.currentTarget as MovieClip;
		int slotId = (int)icon.userData;
		m_ClearSlotId = slotId;
		m_ClearSlotDownTime = Time.timeSinceLevelLoad;
	}

	private int pingSlotIdOnAwake = -1;
	private bool m_IgnoreNextEquip; // Hack: Used after perk has been emtpied on longpress
	/// <summary>
	/// Opens the store aimed at this slot and scrolled to perks. The delegates capture slotId.
	/// Buying or equipping a perk writes the slot, sets pingSlotIdOnAwake and re-adds this screen
	/// so the next onActive bounces that icon. Items of other classes change nothing here, and
	/// closing the store re-adds this screen without a ping.
	/// </summary>
	protected void onEquipSlot(CEvent e)
	{
		if (m_IgnoreNextEquip)
		{
			m_IgnoreNextEquip = false;
			return;
		}

		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		MovieClip icon = e.currentTarget as MovieClip;
		int slotId = (int)icon.userData;
		Debug.Log("onEquipSlot " + icon.userData);

		// Go to store
		StoreScreen storeScreen = CongaUIController.instance.showStoreScreen(false);
		storeScreen.targetSlotId = slotId;
		storeScreen.refreshUIState();
		storeScreen.scrollToHeaderName(GameConstants.ITEMCLASS_PERKS);
		storeScreen.onCloseEvent = delegate(CongaUIScreen obj)
		{
			// Re-add myself
			CongaUIController.instance.addModalScreen(this, false);
		};

		storeScreen.onBuyEvent = delegate(StoreItemEntryVO item)
		{
			Debug.Log("onBuyEvent " + item.name);
			// HACK: Auto-equip perk
			if (item.itemClass == GameConstants.ITEMCLASS_PERKS)
			{
				GameConfigComponent.instance.playerProgress.setLoadoutSlot(slotId, item.name);
				pingSlotIdOnAwake = slotId;
				CongaUIController.instance.addModalScreen(this, false);
				Analytics.track(GameConstants.TRACK_PERK_ASSIGN, 
					CoreApplication.Hash(
					"screen", "levelInfo",
					"itemId", item.name));
			}
		};

		storeScreen.onEquipEvent = delegate(StoreItemEntryVO item)
		{
			Debug.Log("onEquipEvent " + item.name);
			if (item.itemClass == GameConstants.ITEMCLASS_PERKS)
			{
				GameConfigComponent.instance.playerProgress.setLoadoutSlot(slotId, item.name);
				pingSlotIdOnAwake = slotId;
				CongaUIController.instance.addModalScreen(this, false);

				Analytics.track(GameConstants.TRACK_PERK_ASSIGN, 
					CoreApplication.Hash(
					"screen", "levelInfo",
					"itemId", item.name));
			}
		};
	}

	/// <summary>
	/// Only plays the bounce. No further action is taken.
	/// </summary>
	private void onGameCenter(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
	}
}
