/*
 * Shows the skirmish version of a map level's info panel, with its title, day number, last-run
 * stats and perk loadout slots, and starts the level in skirmish mode. Awake builds the screen
 * MovieClip and wires the buttons. Each onActive slides the panel in and, when a level is set,
 * calls setLevelInfo, which rebuilds the loadout and calls onRefresh for the stats. Tapping a slot
 * opens the store aimed at that slot, and the store's equip callback writes the perk and reopens
 * this screen. Holding a slot for three seconds clears it in Update instead.
 */
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using pumpkin.core.text;
using pumpkin.ui;
using pumpkin.tweener;
using pumpkin.swf;
using pumpkin.analytics;
using pumpkin.text;

public class LevelSkirmishScreen : CongaUIScreen
{
// UI
	private MovieClip play_btn;
	private MovieClip back_btn;
	private MovieClip starrating;

	private MovieClip fb_btn;
	private MovieClip tw_btn;
	private HorizontalItemContainer loadout_container;
	private MovieClip btn_stats;
	private MovieClip btn_skirmish;
	private MovieClip btn_gamecenter;

// Data
	public MapLevelInfoVO m_LevelInfo;
	/// <summary>
	/// Slot whose press-and-hold is being timed, or -1 when none. onEquipSlotDown sets it, Update
	/// consumes it, and activation and close reset it.
	/// </summary>
	private int m_ClearSlotId = -1;

	/// <summary>
	/// Container position captured on the first setLevelInfo call and used as the base for every
	/// later recentering.
	/// </summary>
	private Vector2 day_container_pos;
	/// <summary>
	/// Slot just equipped from the store. The next onActive pulses its icon and resets this to -1.
	/// </summary>
	private int pingSlotIdOnAwake = -1;
	/// <summary>
	/// Set after a hold clears a slot, so the CLICK that ends the same press does not open the
	/// store.
	/// </summary>
	private bool m_IgnoreNextEquip;
	/// <summary>
	/// Time.timeSinceLevelLoad when the current slot press began.
	/// </summary>
	private float m_ClearSlotDownTime;


	public LevelSkirmishScreen()
	{
	}
	
	public virtual void Awake()
	{
		_createLocalFade();

		
		// Registered before the screen clip is built, because setLevelInfo casts the loadout
		// container's items to StoreItemIcon.
		MovieClipPlayer.registerGlobalLinkage(typeof(PerkSlotIcon));
		MovieClipPlayer.registerGlobalLinkage(typeof(StoreItemIcon));
		
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		screen = new MovieClip(GameConstants.LEVELSKIRMISH_SCREEN_MC);
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);

		inner = screen.getChildByName<MovieClip>("inner");

		mcl = screen.movieClipLayout;
		
		MovieClipLayoutUtils.cacheScreenOriginalProps(inner);
		
		back_btn = inner.getChildByName<MovieClip>("back_btn");
		play_btn = inner.getChildByName<MovieClip>("play_btn");
		loadout_container = new HorizontalItemContainer(inner.getChildByName<MovieClip>("loadout_container"));
		loadout_container.padding = -25;

		ScreenUtils.createButtonWithLabel(back_btn, "X", onBack);

		ScreenUtils.createButtonWithLabel(play_btn, Localization.t("ID_LEVELINFO_PLAYSURVIVAL"), onPlay);
		ButtonUtils.autoFitButtonText(play_btn, new Vector2(0, -6), 0.10f);

		fb_btn = inner.getChildByName<MovieClip>("fb_btn");
		tw_btn = inner.getChildByName<MovieClip>("tw_btn");

		btn_stats = inner.getChildByName<MovieClip>("btn_stats");
		btn_skirmish = inner.getChildByName<MovieClip>("btn_skirmish");
		btn_gamecenter = inner.getChildByName<MovieClip>("btn_gamecenter");

		

		ScreenUtils.createButton(fb_btn, onFacebookShareLevel);
		ScreenUtils.createButton(tw_btn, onTwitterShareLevel);
		ScreenUtils.createButton(btn_stats, onStats);
		ScreenUtils.createButton(btn_skirmish, onCampaign);
		ScreenUtils.createButton(btn_gamecenter, onGameCenter);


		defaultConfirmButton =  play_btn;
	}
	
	
	public override void onActive()
	{
		localFadeIn(null, 0.7f);
		// Moves the screen to the last child index of its parent so it draws above sibling
		// screens.
		screen.parent.setChildIndex(screen, screen.parent.numChildren - 1);
		screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));
		
		// Rebuilt on every activation with play_btn as the default selection. setLevelInfo later
		// appends slot add-buttons to its list, so it must exist before setLevelInfo runs.
		interactionManager = new ScreenAutoDirInteractionManager(inner, "play_btn", new string[] {
			"play_btn",
			"fb_btn",
			"tw_btn",
			"back_btn"});
		interactionManager.enabled = true;


		// The tween target captures the current rest y before inner is moved below the screen, so
		// the panel animates up from off-screen. Swapping these steps would tween to the
		// off-screen position.
		Tweener.removeTweens(inner);
		Tweener.addTween(inner, Tweener.Hash("y", inner.y,  "alpha", 1, 
				"time", 0.75f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0));
		inner.y = Screen.height + mcl.localScreenSize.y;
		inner.alpha = 1;
		screen.visible = true;

		
		GameButtonTweens.levelInfoButtonRightTween(btn_stats, 1.0f);
		GameButtonTweens.levelInfoButtonRightTween(btn_skirmish, 2.0f);
		GameButtonTweens.levelInfoButtonRightTween(btn_gamecenter, 1.5f);

		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELINFO_SLIDE_IN1);

		m_ClearSlotId = -1;
		m_IgnoreNextEquip = false;

		// Pulses the slot equipped in the store: it starts at 0.9 scale and springs back to 1
		// after a one-second delay.
		if (pingSlotIdOnAwake != -1) {
			int slotId = pingSlotIdOnAwake;
			pingSlotIdOnAwake = -1;
			
			StoreItemIcon icon = loadout_container.getItem(slotId) as StoreItemIcon;
				if (icon != null) {
					icon.scaleY=icon.scaleX = 0.9f;
					Tweener.addTween(icon, Tweener.Hash("delay", 1, "scaleY", 1, "scaleX", 1,  "transition", "easeOutElastic"));
				}		
		}

		// Rerun on each activation so the loadout reflects any change made while the store was
		// open.
		if (m_LevelInfo != null) {
			setLevelInfo(m_LevelInfo);
		}

		interactionManager.setDefaultSelection();
		if (m_LevelInfo != null) {
			Analytics.track( GameConstants.TRACK_SCREEN, Tweener.Hash("name", GetType().Name, "levelId", m_LevelInfo.uniqueLevelId));
			
		} else {
			Debug.LogWarning("onActive called with null m_LevelInfo on " + this);
		}

		btn_gamecenter.visible = false;
	}
	
	public override void onClose()
	{
		localFadeOut(null);
		
		Tweener.removeTweens(inner);
		// On completion the panel is hidden and removed as a modal, so closing finishes only after
		// the slide-out.
		Tweener.addTween(inner, Tweener.Hash(
			"y", Screen.height + mcl.localScreenSize.y,
			"alpha", 0,
			"time", 0.5f, 
			"transition", Tweener.TransitionType.easeInBack, 
			"delay", 0))
			.OnComplete(delegate {
				screen.visible = false;
				CongaUIController.instance.closeModalScreen(this);
			})
			;
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELINFO_SLIDE_OUT1);

		m_ClearSlotId = -1;
		m_IgnoreNextEquip = false;
	}
	
	public void onRefresh()
	{
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		// Requires m_LevelInfo, so this is only valid after setLevelInfo has stored it.
		LevelProgressVO progress = playerProgress.getLevelProgressForLevelId(m_LevelInfo.uniqueLevelId, true);
		
		// Stats
		for (int i = 0; i < 4; ++i)
		{
			// Hides all four stat slots first so stats from a previous level do not linger when
			// fewer are configured.
			MovieClip stat = inner.getChildByName<MovieClip>("s" + i);
			stat.visible = false;
		}
		
		string[] stats = GameConfigVO.instance.levelInfoSkirmishTopMostStats;
		if (stats == null) {
			stats = new string[0];
		}

		for (int i = 0; i < stats.Length; ++i)
		{
			// Stat names past the available "s" clips are skipped. Each name X reads the key
			// "ID_LEVELINFO_X", filled with the last run's value of attribute X.
			MovieClip stat = inner.getChildByName<MovieClip>("s" + i);
			if (stat == null) {
				continue;
			}

			stat.visible = true;
			
			TextField txt = stat.getChildByName<TextField>("txt");
			txt.text = Localization.t("ID_LEVELINFO_" + stats[i], Localization.Hash("value", progress.LastLevelStats.getAttribute(stats[i]))).ToUpper();
			ButtonUtils.autoFitTextField(txt, new Vector2(0, 0), 0.10f);


		}
		// The campaign button is hidden for survival levels.
		if (m_LevelInfo.isSurvival) {
			btn_skirmish.visible = false;
		} else {
			btn_skirmish.visible = true;
		}
				
	}
	
	private void onPlay(CEvent e)
	{
		Tweener.removeTweens(inner);
		Tweener.addTween(inner, Tweener.Hash(
			"y", Screen.height + mcl.localScreenSize.y,
			"alpha", 0,
			"time", 0.5f, 
			"transition", Tweener.TransitionType.easeInBack, 
			"delay", 0)
			);
		
		// The isSkirmish flag is what makes playMapLevel run this level as a skirmish. The screen
		// only tweens out here and does not close itself.
		CustomMapLevelInfoVO cLevelInfo = new CustomMapLevelInfoVO();
		cLevelInfo.isSkirmish = true;
		CongaUIController.instance.playMapLevel(m_LevelInfo, cLevelInfo);
		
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

	private void onStats(CEvent e) {
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		StatsScreen screen = CongaUIController.instance.showStatsScreen();
		screen.setLevelInfo(m_LevelInfo);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);

	}
	
	private void onCampaign(CEvent e) {
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		LevelInfoScreen screen = CongaUIController.instance.showLevelInfoScreen(m_LevelInfo);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
	}
	
	private void onGameCenter(CEvent e) {
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
	}
	
	private void onBack(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		CongaUIController.instance.closeModalScreen(this);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
	}
	
	public void setLevelInfo(MapLevelInfoVO levelInfo) {
		
		m_LevelInfo = levelInfo;
		
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		
		
		
		TextField title_txt = inner.getChildByName<TextField>("title_txt");
		// Concatenating with "" turns a null displayName into an empty string.
		title_txt.text = "" + levelInfo.displayName;
		ButtonUtils.autoFitTextField(title_txt, new Vector2(0, 0), 0.10f);
		
		
		// Day Number
		MovieClip day_container = inner.getChildByName<MovieClip>("day_container");
		inner.stopAll();
		// userData doubles as a first-call flag. The original bounds and position are stored once,
		// so later recentering always measures against the authored layout, not the previously
		// shifted one.
		if (day_container.userData == null) {
			day_container.userData = day_container.getBounds(day_container.parent).rect;
			 day_container_pos.x = day_container.x;
			 day_container_pos.y = day_container.y;
		}
		
		Rect original_rect = (Rect)day_container.userData;
		MovieClip num_0 = day_container.getChildByName<MovieClip>("num_0");
		MovieClip num_1 = day_container.getChildByName<MovieClip>("num_1");
		
		// Frames are 1-based, so digit d is frame d+1. Day 7 gives tens 0, ones 7: num_0 shows
		// frame 8 and num_1 is hidden. Day 12 gives num_0 frame 2 and num_1 frame 3.
		int tens = Mathf.FloorToInt(levelInfo.dayNumber / 10.0f);
		int ones = levelInfo.dayNumber % 10;
		
		if (tens <= 0) {
			num_1.visible = false;
			num_0.gotoAndStop(ones+1);
		} else {
			
			num_1.visible = true;
			num_0.gotoAndStop(tens+1);
			num_1.gotoAndStop(ones+1);
		}
		
		// centering
		Rect new_rect = day_container.getBounds(day_container.parent).rect;
		// Shifts right by half the width lost. For example, an original width of 80 and a new
		// width of 40 give an xOffset of 20.
		float xOffset = (original_rect.width - new_rect.width)/2;
		day_container.x = day_container_pos.x + xOffset;
		day_container.y = day_container_pos.y;
		
		
		Tweener.removeTweens(day_container);
		// The same capture-then-move order as the panel: the tween targets the centered y, then
		// the container is hidden above the screen and drops in after 0.5 s.
		Tweener.addTween(day_container, Tweener.Hash("y", day_container.y,  "alpha", 1, 
				"time", 0.75f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0.50f));
		day_container.alpha = 0;
		day_container.y = -(Screen.height + 250);
		
		
		loadout_container.clear();
		playerProgress.ensureLoadoutSlots();
		
		int i;
		// At most MAX_LOADOUT_SLOTS - 1 icons are built. With MAX_LOADOUT_SLOTS 4 and 5 slots
		// available, only indices 0 to 2 appear.
		for (i = 0; i < playerProgress.loadoutSlotsAvailable; i++) {
			if (i >= GameConstants.MAX_LOADOUT_SLOTS - 1) {
				break;
			}
			StoreItemIcon icon = loadout_container.addItem() as StoreItemIcon;
			
			if(icon == null) {
				Debug.Log("OOp failed to get storeitem");
				continue;
			}
			
			// Frame 2 with count 0 is the empty-slot look, which Update also restores when
			// clearing. userData holds the slot index that both mouse handlers read back.
			icon.gotoAndStop(2);
			icon.userData = i;
			icon.count = 0;
			icon.addEventListener(MouseEvent.CLICK, onEquipSlot);
			icon.addEventListener(MouseEvent.MOUSE_DOWN, onEquipSlotDown);
			MovieClip addBtn = icon.getChildByName<MovieClip>("add_btn");
			if (addBtn != null) {
				addBtn.stop();
				interactionManager.buttons.Add(addBtn);
			}

			// Slots with no stored item, or whose item id the store does not know, stay in the
			// empty state.
			StoreItemPurchasStateVO item = playerProgress.getLoadoutSlot(i);
			if (item == null) {
				continue;
			}
			StoreItemEntryVO itemDef = StoreService.instance.getItem(item.itemId);
			if (itemDef == null) {
				continue;
			}
			
			if (!string.IsNullOrEmpty(itemDef.icon)) {
				
				icon.setIcon(itemDef.icon);
				icon.count = playerProgress.getPurchaseItemCount(itemDef.name);
			}
		}
		
		loadout_container.layoutCenter();
		
		GameButtonTweens.facebookButtonRight(fb_btn, "ID_SOCIAL_LEVELSKIRMISH_FB", CoreApplication.Hash( "levelInfo", m_LevelInfo) );
		GameButtonTweens.twitterButtonRight(tw_btn, "ID_SOCIAL_LEVELSKIRMISH_TW", CoreApplication.Hash( "levelInfo", m_LevelInfo) );
		
		// Runs after m_LevelInfo is assigned above, which onRefresh depends on.
		onRefresh();
		btn_gamecenter.visible = false;
		// The Game Center button is shown only when the service is available, score submission is
		// enabled in config, and the level names a scoreboard.
		if (GameConfigComponent.instance.gameCenterAvailable && GameConfigVO.instance.enableGamecenterSubmitScore && !string.IsNullOrEmpty(m_LevelInfo.gameCenterScoreboard)) {
				btn_gamecenter.visible = true;
		}
		

	}
	

	public override void Update()
	{
		base.Update ();

		// Hold timing runs only while this screen is active.
		if (!screenActive) {
			return;
		}
		// A press starting at 10.0 s clears the slot on the first Update at or after 13.0 s. The
		// stored slot is set to null, the icon returns to its empty frame, and the following click
		// is flagged to be ignored.
		if (m_ClearSlotId!=-1 && Time.timeSinceLevelLoad - m_ClearSlotDownTime >= 3) {
			int slotId = m_ClearSlotId;
			m_ClearSlotId = -1;
			GameConfigComponent.instance.playerProgress.setLoadoutSlot(slotId, null);
	
				StoreItemIcon icon = loadout_container.getItem(slotId) as StoreItemIcon;
				if (icon != null) {
					icon.gotoAndStop(2);
					icon.setIcon(null);
					ButtonUtils.bounceAnim(icon);
				}		

						m_IgnoreNextEquip = true;

		}
	}
	
	
	protected void onEquipSlotDown(CEvent e) {
		MovieClip icon = e.currentTarget as MovieClip;
		// The cast relies on userData holding the int slot index set in setLevelInfo.
		int slotId = (int)icon.userData;
		
		m_ClearSlotId = slotId;
		m_ClearSlotDownTime = Time.timeSinceLevelLoad;
	}
	
	protected void onEquipSlot(CEvent e)
	{
		
		// Consumes the flag set by a hold-clear, so only the single click ending that press is
		// swallowed.
		if (m_IgnoreNextEquip) {
			m_IgnoreNextEquip = false;
			return;
		}

		
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		
		MovieClip icon = e.currentTarget as MovieClip;
		int slotId = (int)icon.userData;
		
	
		Debug.Log("onEquipSlot " + icon.userData );
		
		// The store opens aimed at this slot and scrolled to the perks section.
		StoreScreen screen = CongaUIController.instance.showStoreScreen(false);
		screen.targetSlotId = slotId;
		screen.refreshUIState();
		screen.scrollToHeaderName(GameConstants.ITEMCLASS_PERKS);
		screen.onCloseEvent = delegate(CongaUIScreen obj) {
			CongaUIController.instance.addModalScreen(this, false);
		};
		
		screen.onBuyEvent = delegate(StoreItemEntryVO obj) {
			Debug.Log("onBuyEvent " + obj.name);
		};
		// Only perk-class items are written to the slot. pingSlotIdOnAwake is set before this
		// screen is re-added, so the following onActive can pulse the new icon. Other item classes
		// leave the slot and this screen untouched.
		screen.onEquipEvent = delegate(StoreItemEntryVO item) {
			Debug.Log("onEquipEvent " + item.name);
			if (item.itemClass == GameConstants.ITEMCLASS_PERKS) {
				GameConfigComponent.instance.playerProgress.setLoadoutSlot(slotId, item.name);
				pingSlotIdOnAwake = slotId;
				
				CongaUIController.instance.addModalScreen(this, false);
				Analytics.track( GameConstants.TRACK_PERK_ASSIGN, CoreApplication.Hash("screen", "levelInfoSkirmish", "itemId", item.name) );
			}
			
		};
		
		
	}
	

	
}
