/*
 * Runs a scrollable, zoomable world map. initMap builds the map clip, optional vignette masks, the
 * HUD and one MapTile per cached town, then picks a first view and starts the Scroller coroutine.
 * Dragging feeds a velocity that Scroller adds to screenContent's x and y each frame. Pinch and
 * mouse wheel scale inner while keeping the point under the pointer fixed. Every position change
 * passes through onScreenContentXYChanged, which activates and culls tiles against the visible
 * rectangle, and constrainMap clamps positions to mapBounds. Awake must run before onActive,
 * because initMap adds everything to the stage that Awake fetches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;
using pumpkin.ui;
using pumpkin.utils;
using pumpkin.display;
using pumpkin.analytics;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.swf;
using pumpkin.geom;

public class MapScreen : CongaUIScreen
{
	public const string MARKER_UNDISCOVERTED = "undiscoverred";
	public const string MARKER_LOCKED = "locked";
	public const string MARKER_UNLOCKED = "unlocked";
	public const string MARKER_UNLOCKED_NEW = "unlocked_new";
	
	public const string BUILDING_NORMAL = "normal";
	public const string BUILDING_DESTROYED = "destroyed";
	public const string BUILDING_DESTROYED_NEW = "destroyed_new";
	
	// lifecycle
	public bool initialised = false;
	/// <summary>
	/// Overlay camera stage fetched in Awake. initMap adds screen, hud and the vignette container
	/// to it, and the scroll code listens on it for mouse up.
	/// </summary>
	public Stage stage;
	
	public MovieClip screenContent;
	
	// ui
	MovieClip back_btn;
	
	MovieClip hud;
	
	/// <summary>
	/// Zoom bounds for inner's scale. refreshMapScaling fills them from GameConfigVO according to
	/// isLowDPI, and pinch, wheel and setZoom all clamp to them.
	/// </summary>
	public float m_MinScale;
	public float m_MaxScale;
	
	/// <summary>
	/// Last level info screen opened from a marker. onMarkerClick opens no further one while its
	/// screenActive is true.
	/// </summary>
	private LevelInfoScreen m_LevelLoadup;
	/// <summary>
	/// True during a look-at tween or while two fingers are down. While it is set, Scroller leaves
	/// velocity and position alone, wheel zoom is ignored and a mouse down starts no drag.
	/// </summary>
	public bool m_Tweening;
	/// <summary>
	/// Pinch and wheel zoom are ignored while this is true.
	/// </summary>
	public bool m_Narritive;
	
	MovieClip m_LetterBoxMc;
	
	MovieClip coins_container;
	MovieClip level_container;
	
	MovieClip MapScreenMask_1;
	MovieClip MapScreenMask_2;
	
	MovieClip clouds;
	
	MovieClip tilesContainer;
	
	/// <summary>
	/// Holds whatever getChildByName returned for mist1 to mist4, so an entry can be null and every
	/// reader checks for that.
	/// </summary>
	private List<MovieClip> m_Mist = new List<MovieClip>();
	
	// audio
	float m_LastZoomSfxTime;
	/// <summary>
	/// Minimum number of seconds between map sounds. The drag, zoom-in and zoom-out helpers all
	/// share m_LastZoomSfxTime, so any one of them silences the other two for this long.
	/// </summary>
	float m_MinZoomSfxTime = 0.75f;
	/// <summary>
	/// Limits the drag sound to one attempt per press. It is cleared on mouse up.
	/// </summary>
	bool m_DragSfxPlayed = false;
	
	// look at helpers
	public string m_CurrFingerProgressLevelId = null;
	
	// screen
	public Vector2 innerScreenSize;
	/// <summary>
	/// Full map size in content units, set in createMapTiles with its origin at 0,0. constrainMap
	/// keeps the view inside it.
	/// </summary>
	public Rect mapBounds;
	
	// scrolling
	public bool m_mouseEnter = false;
	public bool m_mouseDown = false;
	public MovieClip mcScroll;
	/// <summary>
	/// Target position for screenContent. Scroller copies it to screenContent only when it differs
	/// from last_moveOffset, and constrainMap and the look-at methods overwrite it directly.
	/// </summary>
	public float m_moveOffsetX = 0f;
	public float m_moveOffsetY = 0f;
	/// <summary>
	/// Velocity per frame. While dragging it becomes (pointer delta + velocity) * moveRatio, and
	/// once released it is multiplied by moveAccelDamp each frame. Example: a steady delta of 10
	/// gives 5, 7.5, 8.75 and so on toward 10. After release, 8 decays to 6, then 4.5, then 3.375.
	/// </summary>
	public float m_moveAccelerateX = 0;
	public float m_moveAccelerateY = 0;
	/// <summary>
	/// Sum of the velocities since the last press, coasting included. Marker and gamble clicks are
	/// ignored when its length is greater than touchClickDist.
	/// </summary>
	public float m_dragDistX = 0;
	public float m_dragDistY = 0;
	
	/// <summary>
	/// Set on a press. Cleared by resetScroll, or by Scroller once the press ends and the X
	/// velocity is at or below 0.001. The Scroller loop runs whatever its value.
	/// </summary>
	public bool m_ScrollerEnabled = false;
	/// <summary>
	/// Set for the whole of a look-at tween. Scroller then skips the entire frame, clamping
	/// included, and the tween's OnUpdate clamps instead.
	/// </summary>
	public bool m_MoveToScrolling = false;
	
	/// <summary>
	/// Pointer positions in screenContent.parent's space: m_mouseLatest is the last sample,
	/// m_mouseOffset is the change since the previous frame, and m_mouseInitial is where the press
	/// began.
	/// </summary>
	public Vector2 m_mouseLatest = new Vector2();
	public Vector2 m_mouseOffset = new Vector2();
	public Vector2 m_mouseInitial = new Vector2();
	
	/// <summary>
	/// The last offsets written to screenContent. Starting both at -1 makes the first Scroller
	/// frame write, unless the offset is exactly -1.
	/// </summary>
	public float last_moveOffsetX = -1;
	public float last_moveOffsetY = -1;
	/// <summary>
	/// A press whose accumulated drag distance is greater than this is treated as a drag and does
	/// not count as a marker click.
	/// </summary>
	public float touchClickDist = 5f;
	public float moveRatio = 0.5f;
	public float moveAccelDamp = 0.75f;
	
	// masking
	public pumpkin.display.DisplayObjectContainer m_VignetteContainer;
	
	// unlocking
	MapLevelUnlock mapLevelUnlock;
	
	/// <summary>
	/// Cleared when initMap lets a queued unlock take over the view, so onActive shows no banners
	/// on that visit.
	/// </summary>
	public bool m_CanShowBanners = true;
	/// <summary>
	/// One tile per cached town, rebuilt by createMapTiles. Lookups compare townEntry by reference.
	/// </summary>
	public List<MapTile> m_MapTiles = new List<MapTile>();
	
	public MovieClip settings_btn;
	
	/// <summary>
	/// The scale requested from setZoom, stored before clamping.
	/// </summary>
	public float debugZoomScale;
	
	/// <summary>
	/// Registers MapMarker with MovieClipPlayer. onActive later finds markers among screenContent's
	/// children by type MapMarker. The method also preloads the shared SWFs and applies font
	/// patches when that behaviour is enabled.
	/// </summary>
	void Awake()
	{
		// Update returns at once until this is set.
		initialised = true;
		
		GameConfigVO.instance.applyRendererQuality(false);
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		MovieClipPlayer.registerGlobalLinkage(typeof(MapMarker));
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.LEVELINFO_SWF);
		
		if (GameFontPatchesBehaviour.instance && GameFontPatchesBehaviour.instance.enabled)
			GameFontPatchesBehaviour.instance.applyAll();
	}
	
	/// <summary>
	/// Guards setLetterBox, so a second show, or a hide with nothing shown, does nothing.
	/// </summary>
	protected bool m_LetterBoxVisible = false;
	
	/// <summary>
	/// Fully transparent 4024 by 4024 sprite added to the stage above the letterbox clip while the
	/// letterbox is shown.
	/// </summary>
	protected pumpkin.display.Sprite m_ScreenClickOverlay;
	protected pumpkin.display.Sprite m_LetterboxConfirm;

	/// <summary>
	/// Builds the display objects, then chooses the first view. The choices are tried in order, and
	/// each is used only if no earlier one handled the view: a queued level unlock, then a gamble
	/// id from the current level options, then the last played level. Passing true skips all three.
	/// refreshMap and refreshMapScaling run before any of them, so tile state and zoom are already
	/// set when positions are computed.
	/// </summary>
	public void initMap(bool handledLevelLookAt = false)
	{
		GameConfigComponent.instance.reloadMapDataIfAvailable();
		
		screen = new MovieClip(GameConstants.MAP_SCREEN_MC);
		stage.addChild(screen);
		screen.dispatchEvent(new LayoutGUIEvent(false, false));
		mcl = screen.movieClipLayout;
		inner = screen.getChildByName<MovieClip>("inner");
		
		screenContent = inner.getChildByName<MovieClip>("content");
		tilesContainer = screenContent.getChildByName<MovieClip>("tiles");
		
		// Set up triggers
		interactionManager = new ScreenAutoDirInteractionManager(inner, null, null);
		
		// vignette & vingette masking
		if (GameConfigVO.instance.enableMapVignette)
		{
			// Both masks use the same symbol: a dark one at 0.9 alpha, and an additive blue one
			// shifted by -10 that refreshMapScaling scales 0.1 larger. They sit in their own
			// container on the stage and not under inner, so they neither scroll nor zoom.
			m_VignetteContainer = new pumpkin.display.DisplayObjectContainer();
			stage.addChild(m_VignetteContainer);
		
			MapScreenMask_1 = new MovieClip("swf/ui/conga_map.swf:MapScreenMask1");
			MapScreenMask_1.colorTransform = new Color(0, 0, 0, 0.9f);
			m_VignetteContainer.addChild(MapScreenMask_1);
			MapScreenMask_1.mouseEnabled = false;
		
			MapScreenMask_2 = new MovieClip("swf/ui/conga_map.swf:MapScreenMask1");
			MapScreenMask_2.blendMode = BlendMode.ADD;
			MapScreenMask_2.colorTransform = new Color(0, 0, 0.5f, 0.15f);
			MapScreenMask_2.mouseEnabled = false;
			MapScreenMask_2.x = -10;
			MapScreenMask_2.y = -10;
			
			m_VignetteContainer.addChild(MapScreenMask_2);
		}
		
		clouds = screenContent.getChildByName<MovieClip>("clouds");
		// Decorative layers are made non-interactive so they are not click targets above the map.
		clouds.mouseEnabled = false;
		
		m_Mist.Add(screenContent.getChildByName<MovieClip>("mist1"));
		m_Mist.Add(screenContent.getChildByName<MovieClip>("mist2"));
		m_Mist.Add(screenContent.getChildByName<MovieClip>("mist3"));
		m_Mist.Add(screenContent.getChildByName<MovieClip>("mist4"));
		
		// A mist child that getChildByName did not find stays in the list as null, so each entry
		// is checked.
		for (int i=0; i<m_Mist.Count; i++)
		{
			if (m_Mist[i] != null)
				m_Mist[i].mouseEnabled = false;
		}
		
		// ui
		hud = new MovieClip(GameConstants.MAP_HUD_SCREEN_MC);
		hud.stop();
		stage.addChild(hud);
		
		coins_container = hud.getChildByName<MovieClip>("coins_container");
		level_container = hud.getChildByName<MovieClip>("level_container");
		
		ScreenUtils.createButtonWithLabel(hud, "menu_btn", "MENU", onBack);
		ScreenUtils.createButtonWithLabel(hud, "shop_btn", "STORE", onStore);
		
		settings_btn = hud.getChildByName<MovieClip>("settings_btn");
		settings_btn.gotoAndStop(1);
		ScreenUtils.createButtonWithLabel(settings_btn, "btn", "SETTINGS", onSettings);

    // Clicking the level or coin area acts like a button. onShowPlayerLevel and onAddCoins pick
    // the object to bounce.
    level_container.addEventListener(MouseEvent.CLICK, onShowPlayerLevel);
    
    coins_container.addEventListener(MouseEvent.CLICK, onAddCoins);
		// The add button and its container both call onAddCoins. The button is hidden when in-app
		// purchases are disabled, and onAddCoins also returns early in that case.
		MovieClip btn_add = ScreenUtils.createButtonWithLabel(coins_container, "btn_add", "SETTINGS", onAddCoins);
		btn_add.visible = GameConfigVO.instance.enableInApps;
		
		// Tile map
		createMapTiles();
		
		mapLevelUnlock = new MapLevelUnlock(this);
		
		// required data, do this now
		refreshMap();
		
		// Scale map display
		refreshMapScaling();
		
		// Setup gestures
		UniSWFGesturesBehaviour.instance.targetObject = gameObject;
		
		if (!handledLevelLookAt)
		{
			// Ensure maps are auto unlocked when crossing xp levels boundaries
			// Do this on entry to map
			mapLevelUnlock.autoAddXpLevelUnlockedMaps();
		
			// processNextUnlock is called once here. If it returns true it has taken over the
			// view, so the other look-at choices and the banners are skipped.
			List<string> queuedLevelUnlocks = GameConfigComponent.instance.playerProgress.queuedLevelUnlocks;
			if (queuedLevelUnlocks.Count > 0)
			{
				Debug.Log("Processing unlock queue: " + queuedLevelUnlocks.Count);
			
				if (mapLevelUnlock.processNextUnlock(true))
				{
					handledLevelLookAt = true;
					m_CanShowBanners = false;
				}
			}
		}
		
		if (!handledLevelLookAt)
		{
			// onGambleClick builds options whose lookAtGambleId is "townName:buttonName". When
			// such options are current, the view centers on that building without a tween.
			MenuOptionsVO menuOptionsVO = CoreApplication.instance.currentLevelOptions as MenuOptionsVO;
			if (menuOptionsVO != null && !string.IsNullOrEmpty(menuOptionsVO.lookAtGambleId))
			{
				setLookAtGambleIcon(menuOptionsVO.lookAtGambleId, false);
				handledLevelLookAt = true;
			}
		}
		
		if (!handledLevelLookAt)
		{
			// Centers on the last played level at once, then shows the finger pointer on the
			// highest unlocked level.
			string lastLevelPlayed = GameConfigComponent.instance.playerProgress.lastPlayedLevel;
			if (!string.IsNullOrEmpty(lastLevelPlayed))
			{
				setLookAtLevel(lastLevelPlayed, false);
				handledLevelLookAt = true;
				showMaxLevelPointer();
			}
		}
		
		// scroller
		startScroller();
	
		// A stage resize re-runs refreshMapScaling, which resets the zoom to the default for the
		// new size.
		stage.addEventListener(pumpkin.events.CEvent.RESIZE, onStageResize);
	}
	
	/// <summary>
	/// Stores the highest unlocked level's id and runs a tile update with status on, so every tile
	/// sets or clears its finger marker for that id. When no unlocked level exists, nothing
	/// changes.
	/// </summary>
	public void showMaxLevelPointer()
	{
		LevelProgressVO maxUnlockedLevelVO = GameConfigComponent.instance.playerProgress.getMaxUnlockedLevelProgress();
		if (maxUnlockedLevelVO != null)
		{
			m_CurrFingerProgressLevelId = maxUnlockedLevelVO.levelId;
			updateMapTiles(true);
		}

	}
	
	private void onStageResize(CEvent e)
	{
		refreshMapScaling();
	}
	
	/// <summary>
	/// Resizes the masks, then resets the zoom to a default based on the screen's longer side,
	/// centered on the screen, and clamps. m_MinScale and m_MaxScale are assigned before setZoom
	/// because setZoom clamps to them.
	/// </summary>
	private void refreshMapScaling()
	{
		if (MapScreenMask_1 != null)
		{
			// Each mask is scaled by screen size over 1023 on each axis. A 2046 by 1023 screen
			// gives scales 2 and 1.
			MapScreenMask_1.scaleX = (Screen.width / 1023f);
			MapScreenMask_1.scaleY = (Screen.height / 1023f);
		}
		
		if (MapScreenMask_2 != null)
		{
			MapScreenMask_2.scaleX = (MapScreenMask_1.scaleX + 0.1f);
			MapScreenMask_2.scaleY = (MapScreenMask_1.scaleY + 0.1f);
		}
		
		// Screen size in inner's local space. setZoom replaces it right away with the size in
		// screenContent's space.
		innerScreenSize = inner.globalToLocal(new Vector2(Screen.width, Screen.height));
		
		if (GameConfigVO.instance.isLowDPI)
		{
			m_MinScale = GameConfigVO.instance.minMapScaleLow;
			m_MaxScale = GameConfigVO.instance.maxMapScaleLow;
			
			// calc min zoom to fit diagonal height
			float zoom;
			
			float longSide;
			if (Screen.width <= Screen.height)
				longSide = Screen.height;
			else
				longSide = Screen.width;
			
			// zoom works out to longSide / 2048 * factor. A long side of 2048 with factor 1 gives
			// 1.0, and 1024 gives 0.5.
			zoom = (0.5f / (1024f / longSide)) * GameConfigVO.instance.defaultMapScaleFactorLow;
			setZoom(zoom, new Vector2(Screen.width / 2, Screen.height / 2));
		}
		else
		{
			m_MinScale = GameConfigVO.instance.minMapScale;
			m_MaxScale = GameConfigVO.instance.maxMapScale;
			
			// calc min zoom to fit diagonal height
			float zoom;
			
			float longSide;
			if (Screen.width <= Screen.height)
				longSide = Screen.height;
			else
				longSide = Screen.width;
			
			zoom = (0.5f / (1024f / longSide)) * GameConfigVO.instance.defaultMapScaleFactor;
			// Same formula as above, using the normal-DPI factor and bounds.
			setZoom(zoom, new Vector2(Screen.width / 2, Screen.height / 2));
			
		}
		
		constrainMap();
	}
	
	public void startScroller()
	{
		// The coroutine loops for as long as this component runs it. It also adds the scroll
		// listeners, so it is started only once, from initMap.
		StartCoroutine(Scroller());
		constrainMap();
	}

	/// <summary>
	/// Runs on every activation and rebuilds the map through initMap. After initMap it validates
	/// progress and ensures the first and update unlocks, then refreshes again so markers show
	/// those changes. It adds the two listeners that onClose removes, and builds directional focus
	/// navigation over the visible markers.
	/// </summary>
	public override void onActive()
	{
		initMap();
		
		
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		playerProgress.validate();
		
		MapService.instance.ensureFirstLevelUnlocked();
		
		MapService.instance.ensureUpdateUsersHaveLevelUnlocks();
		
		refreshMap();
		
		screen.visible = true;
		hud.visible = true;
		if (m_VignetteContainer != null)
		{
			m_VignetteContainer.visible = true;
		}
		
		CongaUIController.instance.fadeOut();
		
		// Events
		CongaUIController.instance.eventDispatcher.addEventListener(PlayerLevelUpEvent.PLAYER_LEVEL_UP_EVENT, onLevelUp);
		CongaUIController.instance.eventDispatcher.addEventListener(PlayerCoinsChangeEvent.PLAYER_COINS_CHANGE_EVENT, onCoinsChange);
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_FADE_IN);
		GameSoundManager.instance.playMusic(SfxConstants.MUSIC_MAP);
		
		interactionManager.addScreenToButtons(hud);
		interactionManager.enabled = true;
		
		// When controller or keyboard focus lands on a marker, the map tweens to center that
		// marker.
		interactionManager.onSelectionChange = delegate(ScreenAutoDirInteractionManager obj) 
		{
			if (interactionManager.getCurrentFocus() is MapMarker)
			{
				MapMarker mapMarker = interactionManager.getCurrentFocus() as MapMarker;
				setLookAtPosCenter(new Vector2(mapMarker.x, mapMarker.y), true);
			}
		};
		
		interactionManager.maxDotOffset = 10000;
		interactionManager.defaultBtnNameFilter = null;
		
		int count = 0;
		
		// Add markers
		for (int i = 0; i < screenContent.numChildren; i++) 
		{
			DisplayObject dob = screenContent.getChildAt(i);
			if (dob is MapMarker)
			{
				MapMarker mapMarker = dob as MapMarker;
				// Hidden markers are skipped and take no index, so hint keys stay consecutive
				// among visible markers.
				if (!mapMarker.visible)
					continue;
				
				interactionManager.addButton(mapMarker);
				// Hints are keyed by the order index as "m" + count. Direction (-1,0) from
				// m<count> leads to m<count+1>, and direction (1,0) leads to m<count-1>.
				interactionManager.addAbdDirHint("m" + count, new Vector2(-1, 0), "m" + (count + 1));
				interactionManager.addAbdDirHint("m" + count, new Vector2(1, 0), "m" + (count - 1));
				
				count++;
			}
		}
		
		Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", "MapScreen"));
		if (m_CanShowBanners && BannerManager.instance != null)
		{
			BannerManager.instance.showBannersIfAny();
		}
	}
	
	/// <summary>
	/// Hides the screen and HUD without destroying them, and removes the two listeners added in
	/// onActive.
	/// </summary>
	public override void onClose()
	{
		CongaUIController.instance.eventDispatcher.removeEventListener(PlayerLevelUpEvent.PLAYER_LEVEL_UP_EVENT, onLevelUp);
		CongaUIController.instance.eventDispatcher.removeEventListener(PlayerCoinsChangeEvent.PLAYER_COINS_CHANGE_EVENT, onCoinsChange);
		screen.visible = false;
		hud.visible = false;
		if (m_VignetteContainer != null)
		{
			m_VignetteContainer.visible = false;
		}
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_FADE_OUT);
	}
	
	/// <summary>
	/// Resets the text to unit scale, then sets scaleX to the clip's width in its parent's space
	/// divided by the text's width, leaving scaleY at 1. Example: a clip 100 wide and a text 200
	/// wide give scaleX 0.5. The ratio is applied whether it shrinks or stretches the text.
	/// </summary>
	public void autoScaleToClip(TextField txt, MovieClip clip)
	{
		txt.scaleX = 1;
		txt.scaleY = 1;
		
		Rect r = clip.getBounds(clip.parent).rect;
		Rect r2 = txt.getBounds().rect;
		float scale = r.width / r2.width;
		if (scale < 1) 
		{
		}
		
		txt.scaleX = scale;
	}
    
  /// <summary>
  /// Shortens the number with integer division, which truncates. 999 gives "999", 1500 gives "1k"
  /// and 2,500,000 gives "2m". A negative number is below 1000, so it prints in full.
  /// </summary>
  public string formatSignNumber(int i)
  {
    if (i < 1000)
    {
      return i.ToString();
    }
    
    if (i < 1000000)
    {
      return string.Empty + (i / 1000) + "k";
    }
    
    return string.Empty + (i / 1000000) + "m";
  }
  

	/// <summary>
	/// Setting m_Tweening stops drag movement in Scroller and wheel zoom while two fingers are
	/// down. OnAllUp clears it.
	/// </summary>
	private void OnTwoFingerBegin(CInputEvent e)
	{
		Debug.Log("OnTwoFingerBegin " + e.dist);
		m_Tweening = true;
	}
	
	/// <summary>
	/// Scale change per unit of pinchDelta. The sign is flipped in OnTwoFingerPinchChange, so a
	/// delta of 100 changes the scale by -0.1.
	/// </summary>
	public float pinchZoomScale = 0.001f;
	
	/// <summary>
	/// Zooms about the midpoint of the two original touch points. It clamps the new scale and
	/// converts the anchor to map coordinates before scaling. After scaling it recomputes
	/// innerScreenSize, and setZoomPos then moves the content so that map point is back under the
	/// anchor. Velocity is zeroed so coasting does not shift the map during the zoom.
	/// </summary>
	private void OnTwoFingerPinchChange(CInputEvent e)
	{
		if (CongaUIController.instance.hasModal() || m_Narritive) return;
		
		Vector2[] pinchOrigin = e.inputProcessor.pinchDownOrigin;
		Vector2 pinchOriginAvg = new Vector2((pinchOrigin[0].x + pinchOrigin[1].x) / 2, (pinchOrigin[0].y + pinchOrigin[1].y) / 2);
		
		float newZoomInc = -(e.pinchDelta * pinchZoomScale);
		
		if (newZoomInc != 0)
		{
			m_moveAccelerateX = 0;
			m_moveAccelerateY = 0;
			
			float newScale = inner.scaleX + newZoomInc;
			if (newScale < m_MinScale)
				newScale = m_MinScale;
			else if (newScale > m_MaxScale)
				newScale = m_MaxScale;
			
			// Y is flipped here the same way as for Unity's Input.mousePosition, whose origin is
			// at the bottom left, to match the display list's top-left origin.
			Vector2 screenPos = new Vector2(pinchOriginAvg.x, Screen.height - pinchOriginAvg.y);
			Vector2 mapPos = screenContent.globalToLocal(screenPos);
			
			// Scaling inner changes how many content units fit on the screen. screenContent is put
			// at 0,0 for a moment so that globalToLocal of the bottom-right corner gives a size
			// and not a shifted corner.
			inner.scaleX = newScale;
			inner.scaleY = newScale; 
			
			// save pos
			Vector2 contentPos = new Vector2(screenContent.x, screenContent.y);
			
			// move back to TL
			screenContent.x = 0;
			screenContent.y = 0;
			
			// recalc screen coordinate TL->BR
			innerScreenSize = screenContent.globalToLocal(new Vector2(Screen.width, Screen.height));
			
			// move to original contentPos
			screenContent.x = contentPos.x;
			screenContent.y = contentPos.y;
			
			onScreenContentXYChanged();
			
			setZoomPos(mapPos, screenPos);
			
			constrainMap();
			
			if (newZoomInc > 0)
			{
				playMapZoomInSfx();
			}
			else if (newZoomInc < 0)
			{
				playMapZoomOutSfx();
			}
		}
	}

	private void OnAllUp(CInputEvent e)
	{
		m_Tweening = false;
	}
	
	/// <summary>
	/// Runs every frame once Awake has run. It moves the clouds and mist, handles wheel zoom, and
	/// offers the kiosk joystick shortcut.
	/// </summary>
	public override void Update()
	{
		// lifecycle
		if (!initialised)
			return;
			
		base.Update();
		
		if (clouds != null)
		{
			// Clouds move 15 units per second right and 5 down, and each mist layer moves 75
			// right, all scaled by frame time.
			float speed = 15f;
			float speed2 = 5f;
			clouds.x += speed * Time.deltaTime;
			clouds.y += speed2 * Time.deltaTime;
			
			float mistSpeed = 75f;
			
			// Mist layers are moved only when clouds exists. The list holds whatever
			// getChildByName returned, so a mist layer that was not found is skipped.
			for (int i=0; i<m_Mist.Count; i++)
			{
				if (m_Mist[i] != null)
					m_Mist[i].x += mistSpeed * Time.deltaTime;
			}
		}
		
		if (!m_Tweening && !CongaUIController.instance.hasModal() && !m_Narritive)
		{
			// A wheel value of 0.1 raises the scale by 0.1 before clamping. The zoom anchor is the
			// mouse position.
			float wheel = Input.GetAxis ("Mouse ScrollWheel");
			if (wheel != 0)
			{
				m_moveAccelerateX = 0;
				m_moveAccelerateY = 0;
			
				// The wheel axis value is added to the scale directly, with no multiplier. Wheel
				// zoom is skipped while tweening, during a modal or during narrative.
				float newScale = inner.scaleX + wheel;
				if (newScale < m_MinScale)
					newScale = m_MinScale;
				else if (newScale > m_MaxScale)
					newScale = m_MaxScale;
				
				// Unity's mouse position has its origin at the bottom left, so y is flipped to the
				// display list's top-down screen space.
				Vector2 screenPos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
				Vector2 mapPos = screenContent.globalToLocal(screenPos);
				
				inner.scaleX = newScale;
				inner.scaleY = newScale; 
				
				// save pos
				Vector2 screenContentPos = new Vector2(screenContent.x, screenContent.y);
				
				// move back to TL
				screenContent.x = 0;
				screenContent.y = 0;
				
				// recalc screen coordinate TL->BR
				innerScreenSize = screenContent.globalToLocal(new Vector2(Screen.width, Screen.height));
				
				// move to original contentPos
				screenContent.x = screenContentPos.x;
				screenContent.y = screenContentPos.y;
				
				onScreenContentXYChanged();
			
				setZoomPos(mapPos, screenPos);
				
				constrainMap();
				
				if (wheel > 0)
				{
					playMapZoomInSfx();
				}
				else if (wheel < 0)
				{
					playMapZoomOutSfx();
				}
			}
		}
		
		// audited public build function
		if (GameConfigVO.instance.kiosMode && PumpkinInputManager.instance && PumpkinInputManager.instance.joyConnectedCount > 0 && !CongaUIController.instance.hasModal())
		{
			// In kiosk mode, with a joystick connected and no modal open, face button 0 centers on
			// one fixed survival level and opens its skirmish screen directly.
			if (PumpkinInputManager.instance.GetFaceButtonDown (0))
			{
				Debug.Log("Skirmish: guzzleville_1_survival_1");
				string levelId = "guzzleville_1_survival_1";
				setLookAtLevel(levelId);
				
				MapLevelInfoVO mapLevel = MapService.instance.findLevelById(levelId);
				
				LevelSkirmishScreen screen = CongaUIController.instance.showLevelSkirmishScreen();
				screen.setLevelInfo(mapLevel);
				
				GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
			}
		}
	}
	
	/// <summary>
	/// Uses the same zoom-about-a-point steps as pinch and wheel, for a scale given directly.
	/// refreshMapScaling calls it with the screen center as the anchor.
	/// </summary>
	void setZoom(float newScale, Vector2 screenPos)
	{
		debugZoomScale = newScale;
		m_moveAccelerateX = 0;
		m_moveAccelerateY = 0;
		
		if (newScale < m_MinScale)
			newScale = m_MinScale;
		else if (newScale > m_MaxScale)
			newScale = m_MaxScale;
		
		Vector2 mapPos = screenContent.globalToLocal(screenPos);
		
		inner.scaleX = newScale;
		inner.scaleY = newScale; 
		
		// save pos
		Vector2 contentPos = new Vector2(screenContent.x, screenContent.y);
		
		// move back to TL
		screenContent.x = 0;
		screenContent.y = 0;
		
		// recalc screen coordinate TL->BR
		innerScreenSize = screenContent.globalToLocal(new Vector2(Screen.width, Screen.height));
		
		// move to original contentPos
		screenContent.x = contentPos.x;
		screenContent.y = contentPos.y;
		
		onScreenContentXYChanged();
		
		setZoomPos(mapPos, screenPos);
		constrainMap();
	}
	
	private void onBack(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		
		// backToMenu runs only in the fade's completion callback, so the switch happens after the
		// fade.
		CongaUIController.instance.fadeIn(
			delegate()
			{
				CongaUIController.instance.backToMenu();
			});
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
	}
	
	private void onStore(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		StoreScreen screen = CongaUIController.instance.showStoreScreen();
		screen.refreshUIState();
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_STORE_BTN_CLICK1);
	}
		
  private void onAddCoins(CEvent e)
  {
  	// The add-coins handler returns early when in-app purchases are disabled, matching the hidden
  	// button.
  	if (!GameConfigVO.instance.enableInApps)
  	{
  		return;
  	}
  	
		// The add button is bounced when present, even if the click came from the container.
		// Otherwise the listener's own target is bounced.
		MovieClip btnAdd = coins_container.getChildByName<MovieClip>("btn_add");
		if (btnAdd != null)
		{
  		ButtonUtils.bounceAnim(btnAdd);
  	}
  	else
  	{
  		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
  	}
  	
      StoreScreen screen = CongaUIController.instance.showStoreScreen();
      screen.scrollToHeaderName(GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE);
  }
  
  private void onSettings(CEvent e)
  {
    ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
  	CongaUIController.instance.showSettingScreen();
  	
  	GameSoundManager.instance.playSfx(SfxConstants.SFX_GENERAL_SETTINGS_CLICK1);
  }
  
  private void onShowPlayerLevel(CEvent e)
  {
  	// The level text is bounced when present. Otherwise the listener's own target is bounced.
  	DisplayObject levelMc = level_container.getChildByName("level_txt");
  	if (levelMc != null)
  	{
  		ButtonUtils.bounceAnim(levelMc);
  	}
  	else
  	{
  		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
  	}
  	
    CongaUIController.instance.showPlayerLevel();
  }
  
  // rebuild based on current map data
  
	public void refreshMap()
	{
		// Refreshes the HUD text, then calls onRefreshMapState only on tiles that are active at
		// that moment.
		updateHud();
		
		for (int i=0; i<m_MapTiles.Count; i++)
		{
			MapTile mapTile = m_MapTiles[i];
			if (mapTile.active)
			{
				mapTile.onRefreshMapState();
			}
		}
	}
	
	private void updateHud()
	{
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
	
		TextField txtCoins = coins_container.getChildByName<TextField>("coins_txt");
		// "#,##0" adds group separators, so 12345 shows as "12,345" with a culture-dependent
		// separator.
		txtCoins.text = playerProgress.coins.ToString("#,##0");
    ButtonUtils.autoFitTextField(txtCoins, new Vector2(0, -6));
		
		TextField txtLevel = level_container.getChildByName<TextField>("level_txt");
		txtLevel.text = "LEVEL " + playerProgress.getPlayerLevel().levelId;
    ButtonUtils.autoFitTextField(txtLevel, new Vector2(0, -6));
	}
	
	/// <summary>
	/// Bounces the level text, then rewrites it from current progress through updateHud.
	/// </summary>
	void onLevelUp(CEvent e)
	{
		TextField txtLevel = level_container.getChildByName<TextField>("level_txt");
		ButtonUtils.bounceAnim(txtLevel);
		
		updateHud();
	}
	
	/// <summary>
	/// Bounces the coin container, then rewrites the coin text through updateHud.
	/// </summary>
	void onCoinsChange(CEvent e)
	{
		ButtonUtils.bounceAnim(coins_container);
		
		updateHud();
	}
	
	/// <summary>
	/// Endless loop that yields once per frame. Each frame it does nothing during a look-at tween.
	/// Otherwise it samples the pointer delta while the pointer is over the content. When the
	/// pointer is pressed, over the content and no modal is open, it blends the delta into the
	/// velocity; in every other case it damps the velocity. It then adds the velocity to the offset
	/// and the drag distance, writes changed offsets to screenContent, and clamps.
	/// </summary>
	IEnumerator Scroller()
	{
		screenContent.addEventListener(MouseEvent.MOUSE_DOWN, onScrollEvent);
		screenContent.addEventListener(MouseEvent.MOUSE_UP, onScrollEvent);
		screenContent.addEventListener(MouseEvent.MOUSE_LEAVE, onScrollEvent);
		screenContent.addEventListener(MouseEvent.MOUSE_ENTER, onScrollEvent);
		
		// registration point is TL.
		
		while(true)
		{
			// wait till move is complete
			if (m_MoveToScrolling)
			{
				yield return 0;
				continue;
			}
			
			// The delta is sampled only while the pointer is inside, because the latest position
			// would otherwise go stale. After a leave, move is false, so the old delta is not
			// applied.
			if (m_mouseEnter)
			{
				m_mouseOffset.x = screenContent.parent.mouseX - m_mouseLatest.x;
				m_mouseOffset.y = screenContent.parent.mouseY - m_mouseLatest.y;
			
				m_mouseLatest.x = screenContent.parent.mouseX;
				m_mouseLatest.y = screenContent.parent.mouseY;
			}
			
			bool move = true;
			
			if (!m_mouseDown || !m_mouseEnter)
			{
				move = false;
			}
			
			if (move && CongaUIController.instance.hasModal())
			{
				move = false;
			}
			
			// While m_Tweening is set, velocity and position are frozen, but constrainMap below
			// still runs.
			if (!m_Tweening)
			{
				if (move)
				{
					m_moveAccelerateX = (m_mouseOffset.x + m_moveAccelerateX) * moveRatio;
					m_moveOffsetX += m_moveAccelerateX;
					
					m_moveAccelerateY = (m_mouseOffset.y + m_moveAccelerateY) * moveRatio;
					m_moveOffsetY += m_moveAccelerateY;
					
					if (m_mouseDown && !m_DragSfxPlayed)
					{
						m_DragSfxPlayed = true;
						playMapMoveSfx();
					}
				}
				else
				{
					m_moveAccelerateX = m_moveAccelerateX * moveAccelDamp;
					m_moveOffsetX += m_moveAccelerateX;
					
					m_moveAccelerateY = m_moveAccelerateY * moveAccelDamp;
					m_moveOffsetY += m_moveAccelerateY;
				}
				
				m_dragDistX += m_moveAccelerateX;
				m_dragDistY += m_moveAccelerateY;
				
				bool mapMoved = false;
				
				// Only changed axes are written. Any write triggers a single tile update for the
				// frame.
				if (m_moveOffsetX != last_moveOffsetX)
				{
					last_moveOffsetX = m_moveOffsetX;
					screenContent.x = m_moveOffsetX;
					mapMoved = true;
				}
					
				if (m_moveOffsetY != last_moveOffsetY)
				{
					last_moveOffsetY = m_moveOffsetY;
					screenContent.y = m_moveOffsetY;
					mapMoved = true;
				}
				
				if (mapMoved)
				{
					onScreenContentXYChanged();
				}
				
				if (!m_mouseDown)
				{
					if (m_moveAccelerateX <= 0.001f)
					{
						m_ScrollerEnabled = false;
					}
				}
			}
			
			constrainMap();
			
			yield return 0;
		}		
	}

	/// <summary>
	/// Clamps the content so no map edge comes onto the screen. x must stay at or below -padding
	/// and at or above innerScreenSize.x - mapBounds.width, and the same holds for y. Example: a
	/// map 3000 wide with a view 1000 content units wide allows x from -2000 to 0, so -2500 becomes
	/// -2000. m_moveOffset is written as well, so Scroller does not undo the clamp.
	/// </summary>
	private void constrainMap(float padding = 0)
	{
		if (screenContent.x > 0 - padding)
		{
			m_moveOffsetX = 0 - padding;
			screenContent.x = m_moveOffsetX;
			onScreenContentXYChanged();
		}
		else if (-screenContent.x + innerScreenSize.x >= mapBounds.width)
		{
			m_moveOffsetX = -mapBounds.width + innerScreenSize.x;
			screenContent.x = m_moveOffsetX;
			onScreenContentXYChanged();
		}
		
		if (screenContent.y > 0 - padding)
		{
			m_moveOffsetY = 0 - padding;
			screenContent.y = m_moveOffsetY;
			onScreenContentXYChanged();
		}
		else if (-screenContent.y + innerScreenSize.y >= mapBounds.height)
		{
			m_moveOffsetY = -mapBounds.height + innerScreenSize.y;
			screenContent.y = m_moveOffsetY;
			onScreenContentXYChanged();
		}
	}

	/// <summary>
	/// MOUSE_DOWN starts a drag unless a tween or gesture is running. It resets the drag distance,
	/// velocity and anchor, and adds a stage MOUSE_UP listener so a release off the content still
	/// ends the drag. MOUSE_UP on the content ends the drag and removes that listener. ENTER and
	/// LEAVE switch pointer sampling in Scroller on and off.
	/// </summary>
	private void onScrollEvent(CEvent e)
	{
		MouseEvent me = e as MouseEvent;
		
		if (me.type == MouseEvent.MOUSE_DOWN && !m_Tweening)
		{
			m_dragDistX = m_dragDistY = 0;
			
			m_mouseInitial.x = m_mouseLatest.x = screenContent.parent.mouseX;
			m_mouseInitial.y = m_mouseLatest.y = screenContent.parent.mouseY;
		
			m_mouseOffset.x = 0;
			m_mouseOffset.y = 0;
			
			m_moveAccelerateX = 0;
			m_moveAccelerateY = 0;
			
			m_mouseDown = true;
			m_ScrollerEnabled = true;
			stage.addEventListener(MouseEvent.MOUSE_UP, onScrollStageUp);
		}
		else if (me.type == MouseEvent.MOUSE_ENTER)
		{
			m_mouseEnter = true;
		}
		else if (me.type == MouseEvent.MOUSE_UP)
		{
			stage.removeEventListener(MouseEvent.MOUSE_UP, onScrollStageUp);
		
			m_mouseDown = false;
			m_mouseOffset.x = 0;
			m_mouseOffset.y = 0;
			
			m_DragSfxPlayed = false;
		}
		else if (me.type == MouseEvent.MOUSE_LEAVE)
		{
			m_mouseEnter = false;
		}
	}
	
	private void onScrollStageUp(CEvent e)
	{
		// Removes itself, so it handles at most one release per press.
		stage.removeEventListener(MouseEvent.MOUSE_UP, onScrollStageUp);
		m_mouseDown = false;
		m_mouseOffset.x = 0;
		m_mouseOffset.y = 0;
		
		m_DragSfxPlayed = false;
	}
	
	/// <summary>
	/// Stops any drag and any coasting, and syncs the offsets and the last_ values to the content's
	/// current position, so the next Scroller frame neither jumps nor keeps moving. Pointer
	/// sampling stays off until the next MOUSE_ENTER.
	/// </summary>
	void resetScroll()
	{
		m_ScrollerEnabled = false;
		m_mouseDown = false;
		m_mouseEnter = false;
    	
    	m_dragDistX = m_dragDistY = 0;
		
		m_mouseInitial.x = m_mouseLatest.x = screenContent.parent.mouseX;
		m_mouseInitial.y = m_mouseLatest.y = screenContent.parent.mouseY;
		
		m_mouseOffset.x = 0;
		m_mouseOffset.y = 0;
		
		m_moveAccelerateX = 0;
		m_moveAccelerateY = 0;
		
		m_moveOffsetX = screenContent.x;
		m_moveOffsetY = screenContent.y;
		last_moveOffsetX = screenContent.x;
		last_moveOffsetY = screenContent.y;
	}

	/// <summary>
	/// Goes from level to parent town to tile, matching townEntry by reference. It returns null
	/// when the level or the tile is missing, and logs only a missing level. With setActive, the
	/// found tile is activated under screenContent.
	/// </summary>
	public MapTile getMapTileForLevelId(string levelId, bool setActive = true)
	{
		MapLevelInfoVO mapLevel = MapService.instance.findLevelById(levelId);
		TownEntryVO townEntry = mapLevel != null ? mapLevel.parentTown : null;
		
		if (mapLevel == null)
		{
			Debug.LogError("getMapTileForLevelId() Failed to find town for levelId: " + levelId);
			return null;
		}
		
		MapTile mapTileFound = null;
		
		for (int i=0; i<m_MapTiles.Count; i++)
		{
			if (m_MapTiles[i].townEntry == townEntry)
			{
				mapTileFound = m_MapTiles[i];
				break;
			}
		}
		
		if (mapTileFound != null)
		{
			if (setActive)
			{
				mapTileFound.setActiveWithParent(true, screenContent);
			}
		}
		
		return mapTileFound;
	}
	
	/// <summary>
	/// Activates the level's tile, then finds its icon by child name: "s" for a survival level,
	/// otherwise "m", followed by townLevelIndex, such as s2 or m5. The icon's origin goes through
	/// global space into content coordinates, and the view centers on it. Any failed lookup logs an
	/// error and leaves the view as it was.
	/// </summary>
	public void setLookAtLevel(string levelId, bool tween = true)
	{
		MapLevelInfoVO mapLevel = MapService.instance.findLevelById(levelId);
		TownEntryVO townEntry = mapLevel != null ? mapLevel.parentTown : null;
		
		if (mapLevel == null)
		{
			Debug.LogError("setLookAtLevel() Failed to find town for levelId: " + levelId);
			return;
		}
		
		MapTile mapTileFound = null;
		
		for (int i=0; i<m_MapTiles.Count; i++)
		{
			if (m_MapTiles[i].townEntry == townEntry)
			{
				mapTileFound = m_MapTiles[i];
				break;
			}
		}
		
		if (mapTileFound == null)
		{
			Debug.LogError("setLookAtLevel() Failed to MapTile for levelId: " + levelId);
			return;
		}
		
		mapTileFound.setActiveWithParent(true, screenContent);
		
		MovieClip tileLevelMc = mapTileFound.tileMc.getChildByName<MovieClip>("" + (mapLevel.isSurvival ? "s" : "m") + mapLevel.townLevelIndex);
		if (tileLevelMc == null)
		{
			Debug.LogError("Failed to get map level icon: " + levelId);
			return;
		}
		
		Vector2 tileps = tileLevelMc.localToGlobal(new Vector2(0, 0));
		Vector2 mapps = screenContent.globalToLocal(tileps);
		
		setLookAtPosCenter(new Vector2(mapps.x, mapps.y), tween);
	}
	
	/// <summary>
	/// gambleId has the form "townName:buildingName", the same format onGambleClick builds. An id
	/// without ':' throws on tokens[1]. The building's child clip is found by name inside the
	/// town's tile and centered like a level icon.
	/// </summary>
	public void setLookAtGambleIcon(string gambleId, bool tween = true)
	{
		string[] tokens = gambleId.Split(':');
	
		string buildingName = tokens[1];
		TownEntryVO townEntry = MapService.instance.getTownByName(tokens[0]);
		
		MapTile mapTileFound = null;
		
		for (int i=0; i<m_MapTiles.Count; i++)
		{
			if (m_MapTiles[i].townEntry == townEntry)
			{
				mapTileFound = m_MapTiles[i];
				break;
			}
		}
		
		if (mapTileFound == null)
		{
			Debug.LogError("setLookAtGambleIcon() Failed to MapTile for gambleId: " + gambleId);
			return;
		}
		
		mapTileFound.setActiveWithParent(true, screenContent);
		
		// get pos of building
		MovieClip tileLevelMc = mapTileFound.tileMc.getChildByName<MovieClip>(buildingName);
		if (tileLevelMc == null)
		{
			Debug.LogError("Failed to get map level icon: " + gambleId);
			return;
		}
		
		Vector2 globalPos = tileLevelMc.localToGlobal(new Vector2(0, 0));
		Vector2 mapPos = screenContent.globalToLocal(globalPos);
		
		setLookAtPosCenter(new Vector2(mapPos.x, mapPos.y), tween);
	}
	
	/// <summary>
	/// Finds the content offset that puts pos at the screen center: offset = -pos + half the camera
	/// size / screen scale / inner scale. Example: pos (500,300), a 1024 by 768 camera and both
	/// scales 1 give (12,84). The tweened path returns the tween; the instant path returns null.
	/// </summary>
	public TweenerObj setLookAtPosCenter(Vector2 pos, bool tween = true)
	{
		float moveOffsetX = 0;
		float moveOffsetY = 0;
		
		moveOffsetX = -pos.x;
		moveOffsetY = -pos.y;
		
		Vector2 scrCenter = new Vector2(Camera.main.pixelRect.width / 2, Camera.main.pixelRect.height / 2);
		moveOffsetX += (scrCenter.x / screen.scaleX / inner.scaleX);
		moveOffsetY += (scrCenter.y / screen.scaleY / inner.scaleY);
		
		if (tween)
		{
			// Clears drag state and coasting velocity first, so Scroller does not fight the tween.
			resetScroll();
			
			m_moveOffsetX = moveOffsetX;
			m_moveOffsetY = moveOffsetY;
			
			float speed = 1000;
			Vector2 start = new Vector2(screenContent.x, screenContent.y);
			Vector2 target = new Vector2(m_moveOffsetX, m_moveOffsetY);
			// The tween moves at 1000 content units per second, so a distance of 500 takes 0.5
			// seconds.
			float time = Vector2.Distance(start, target) / speed;
			
			m_Tweening = true;
			
			m_MoveToScrolling = true;
		
			// Removes any earlier tween on screenContent, so only the newest look-at tween moves
			// the content.
			Tweener.removeTweens(screenContent);
			return Tweener.addTween(screenContent, Tweener.Hash("x", moveOffsetX, "y", moveOffsetY, "time", time, "transition", Tweener.TransitionType.easeInOutQuad))
				.OnComplete(delegate()
				{
					m_Tweening = false;
					
					m_MoveToScrolling = false;
				})
				.OnUpdate(delegate()
				{
					constrainMap();
				
					onScreenContentXYChanged();
				});
		}
		else
		{
			// last_moveOffset is set equal to the new offset, so Scroller does not write it again.
			// Clamping is left to the next constrainMap call, such as the one in startScroller or
			// in the Scroller loop.
			resetScroll();
			m_moveOffsetX = moveOffsetX;
			m_moveOffsetY = moveOffsetY;
			screenContent.x = m_moveOffsetX;
			screenContent.y = m_moveOffsetY;
			last_moveOffsetX = m_moveOffsetX;
			last_moveOffsetY = m_moveOffsetY;
			onScreenContentXYChanged();
		}
		
		return null;
	}
	
	/// <summary>
	/// Moves the content so that mapPos, in content coordinates, lands under screenPos, in screen
	/// pixels. Example: mapPos (400,200), screenPos (300,150), screen scale 1 and inner scale 2
	/// give (-250,-125).
	/// </summary>
	public void setZoomPos(Vector2 mapPos, Vector2 screenPos)
	{
		m_moveOffsetX = -mapPos.x;
		m_moveOffsetY = -mapPos.y;
		
		m_moveOffsetX += (screenPos.x / screen.scaleX / inner.scaleX);
		m_moveOffsetY += (screenPos.y / screen.scaleY / inner.scaleY);
		
		screenContent.x = m_moveOffsetX;
		screenContent.y = m_moveOffsetY;
		
		onScreenContentXYChanged();
	}
	
	/// <summary>
	/// Showing adds the letterbox clip and the transparent overlay, then slides the top and bottom
	/// bars in over one second from 360.1 units outside their laid-out y. Hiding slides them out
	/// again. Both objects are removed when the tween completes, or earlier if a
	/// LayoutGUIProfileChange event arrives on the clip.
	/// </summary>
	public void setLetterBox(bool setting)
	{
		float distanceToMove = 360.1f;
		float time = 1f;
		
		if (setting && !m_LetterBoxVisible)
		{
			m_LetterBoxMc = new MovieClip("swf/ui/ui_shared_1.swf:LetterBox1");
			stage.addChild(m_LetterBoxMc);
			
			m_ScreenClickOverlay = new pumpkin.display.Sprite();
			
			m_ScreenClickOverlay.graphics.drawSolidRectangle(Color.clear, 0, 0, 4024, 4024);
			
			stage.addChild(m_ScreenClickOverlay);
			
			DisplayObject topLetterBox = m_LetterBoxMc.getChildByName<MovieClip>("top");
			DisplayObject bottomLetterBox = m_LetterBoxMc.getChildByName<MovieClip>("bottom");

			MovieClipLayout mcl = m_LetterBoxMc.movieClipLayout;
			MovieClipLayout.PropsHashtable topLayoutProps = mcl.getLayoutOriginalProps(topLetterBox);
			MovieClipLayout.PropsHashtable bottomLayoutProps = mcl.getLayoutOriginalProps(bottomLetterBox);
			
			topLetterBox.y = topLayoutProps.getFloat("y") - distanceToMove;
			Tweener.addTween(topLetterBox, Tweener.Hash("y", topLayoutProps.getFloat("y"), "time", time));
			
			bottomLetterBox.y = bottomLayoutProps.getFloat("y") + distanceToMove;
			Tweener.addTween(bottomLetterBox, Tweener.Hash("y", bottomLayoutProps.getFloat("y"), "time", time));
			
			m_LetterBoxVisible = setting;
		}
		else if (!setting && m_LetterBoxVisible)
		{
			if (m_LetterBoxMc != null)
			{
				// Local copies tie the pending removal to these objects, so a later show does not
				// lose its new letterbox to this removal.
				MovieClip letterBoxMc = m_LetterBoxMc;
				pumpkin.display.Sprite clickOverlay = m_ScreenClickOverlay;
				
				DisplayObject topLetterBox = m_LetterBoxMc.getChildByName<MovieClip>("top");
				DisplayObject bottomLetterBox = m_LetterBoxMc.getChildByName<MovieClip>("bottom");
				
				MovieClipLayout mcl = m_LetterBoxMc.movieClipLayout;
				MovieClipLayout.PropsHashtable topLayoutProps = mcl.getLayoutOriginalProps(topLetterBox);
				MovieClipLayout.PropsHashtable bottomLayoutProps = mcl.getLayoutOriginalProps(bottomLetterBox);
				
				Tweener.addTween(topLetterBox, Tweener.Hash("y", topLayoutProps.getFloat("y") - distanceToMove, "time", time));
				Tweener.addTween(bottomLetterBox, Tweener.Hash("y", bottomLayoutProps.getFloat("y") + distanceToMove, "time", time))
					.OnComplete(
						delegate()
						{
							removeLetterbox(letterBoxMc, clickOverlay);
						});
				
				m_LetterBoxMc.addEventListener("LayoutGUIProfileChange", 
					delegate(CEvent e) 
						{
							removeLetterbox(letterBoxMc, clickOverlay);
						});
			}
			
			m_LetterBoxVisible = setting;
		}
	}
	
	void removeLetterbox(MovieClip letterBoxMc, pumpkin.display.Sprite clickOverlay)
	{
		// Each object is removed only while it still has a parent, so the second of the two
		// callbacks does nothing.
		if (letterBoxMc.parent != null)
			stage.removeChild(letterBoxMc);
		if (clickOverlay.parent != null)
			stage.removeChild(clickOverlay);
		
		// A letterbox shown again meanwhile stays.
		if (m_LetterBoxMc == letterBoxMc)
		{
			m_LetterBoxMc = null;
			m_ScreenClickOverlay = null;
			m_LetterboxConfirm = null;
		}
	}
	
	/// <summary>
	/// Ignores the click while a level info screen opened from the map is still active, or when the
	/// press dragged too far. A locked level opens nothing. An unlocked survival level opens the
	/// skirmish screen, and any other unlocked level opens the level info screen, which is stored
	/// for the guard. The marker's userData must be a MapLevelInfoVO.
	/// </summary>
	public void onMarkerClick(CEvent e)
	{
		// Don't allow multiple level info screen openings
		if (m_LevelLoadup && m_LevelLoadup.screenActive)
		{
			return;
		}
		
		MovieClip btn = e.currentTarget as MovieClip;
		
		// A drag of (3,4) has length 5, which is not greater than the default of 5, so it still
		// counts as a click.
		float dist = Vector2.Distance(Vector2.zero, new Vector2(m_dragDistX, m_dragDistY));
		if (dist > touchClickDist)
			return;
			
		ButtonUtils.bounceAnim(btn);			
		
		MapLevelInfoVO mapLevelInfo = btn.userData as MapLevelInfoVO;
		
		LevelProgressVO levelProgress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(mapLevelInfo.uniqueLevelId);
		if (!levelProgress.isUnlocked)
		{
			string levelLock = "You have not discovered this area yet!";
			if (!levelProgress.isAvilableForPlayerXPLevel)
			{
				levelLock = "Unlocks at level " + levelProgress.mapLevelInfo.requiredXpLevel;
			}
		}
		else
		{
			if (mapLevelInfo.isSurvival)
			{
				LevelSkirmishScreen screen = CongaUIController.instance.showLevelSkirmishScreen();
				screen.setLevelInfo(mapLevelInfo);
				
				GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
			}
			else
			{		
				m_LevelLoadup = CongaUIController.instance.showLevelInfoScreen(mapLevelInfo);
				GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_CLICK_LEVEL_ICON);
			}
		}
	}
	
	/// <summary>
	/// Builds the "townName:buttonName" id that setLookAtGambleIcon parses. The gamble level is
	/// loaded once the loading screen's show completes.
	/// </summary>
	public void onGambleClick(CEvent e, MapTile tile)
	{
		MovieClip btn = e.currentTarget as MovieClip;
		
		float dist = Vector2.Distance(Vector2.zero, new Vector2(m_dragDistX, m_dragDistY));
		if (dist > touchClickDist)
			return;
			
		ButtonUtils.bounceAnim(btn);
		
		MenuOptionsVO options = new MenuOptionsVO("map");
		options.lookAtGambleId = tile.townEntry.name + ":" + btn.name;
		LoadingScreenComponent.instance.showLevelLoading().OnComplete(
			delegate() {
				CoreApplication.instance.loadLevel(GameConstants.LEVEL_GAMBLE, options); 
			});
	}
	
	/// <summary>
	/// Drag, zoom-in and zoom-out sounds share a single timer, so one sound blocks the other two
	/// for m_MinZoomSfxTime.
	/// </summary>
	private void playMapMoveSfx()
	{
		if (Time.timeSinceLevelLoad - m_LastZoomSfxTime > m_MinZoomSfxTime)
		{
			GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_DRAG_MOVE1);
			m_LastZoomSfxTime = Time.timeSinceLevelLoad;
		}
	}
	
	private void playMapZoomInSfx()
	{
		if (Time.timeSinceLevelLoad - m_LastZoomSfxTime > m_MinZoomSfxTime)
		{
			GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_ZOOM_IN1);
			m_LastZoomSfxTime = Time.timeSinceLevelLoad;
		}
	}
	
	private void playMapZoomOutSfx()
	{
		if (Time.timeSinceLevelLoad - m_LastZoomSfxTime > m_MinZoomSfxTime)
		{
			GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_ZOOM_OUT1);
			m_LastZoomSfxTime = Time.timeSinceLevelLoad;
		}
	}
	
	/// <summary>
	/// Destroys the previous tiles, creates one per cached town, and sizes mapBounds from the
	/// largest tile indices plus one. Example: maximum tileX 3 and tileY 1 with a 512 by 256 tile
	/// size give 2048 by 512. With no towns the bounds are one tile.
	/// </summary>
	void createMapTiles()
	{
		// destroy existing
		for (int i=0; i<m_MapTiles.Count; i++)
		{
			m_MapTiles[i].destroy();
		}
		m_MapTiles.Clear();
		
		int maxTileX = 0;
		int maxTileY = 0;
		
		for (int i=0; i<MapService.instance.cachedTowns.Count; i++)
		{
			TownEntryVO townEntry = MapService.instance.cachedTowns[i];
			
			MapTile mapTile = new MapTile(townEntry);
			mapTile.mapScreen = this;
			m_MapTiles.Add(mapTile);
			
			if (townEntry.tileX > maxTileX)
				maxTileX = townEntry.tileX;
				
			if (townEntry.tileY > maxTileY)
				maxTileY = townEntry.tileY;
		}
		
		mapBounds = new Rect(0, 0, (maxTileX + 1) * MapTileIndex.tileSize.x, (maxTileY + 1) * MapTileIndex.tileSize.y);
	}
	
	/// <summary>
	/// Every change to the content position comes through here, so tile visibility follows
	/// scrolling, zooming and tweens.
	/// </summary>
	void onScreenContentXYChanged()
	{
		updateMapTiles();
	}
	
	/// <summary>
	/// Builds the visible rectangle in content coordinates from the screen corners (0,0) and
	/// (Screen.width, Screen.height). Tiles that overlap it are made active under tilesContainer
	/// and the rest inactive, and each tile culls its sprites to the overlap. With updateStatus,
	/// each tile also sets or clears its finger marker for m_CurrFingerProgressLevelId.
	/// </summary>
	void updateMapTiles(bool updateStatus = false)
	{
		Vector3 tl = screenContent.globalToLocal(new Vector2(0, 0));
		Vector3 br = screenContent.globalToLocal(new Vector2(Screen.width, Screen.height));
		Rectangle visibleRect = new Rectangle(tl.x, tl.y, br.x - tl.x, br.y - tl.y);
		
		 for (int i=0; i<m_MapTiles.Count; i++)
		 {
			MapTile mapTile = m_MapTiles[i];
			
			Rectangle intersection = mapTile.rect.intersection(visibleRect);
			// A tile that only touches an edge, so the overlap has zero width or height, counts as
			// hidden.
			bool tileVisible = intersection.width > 0 && intersection.height > 0;
			mapTile.setActiveWithParent(tileVisible, tilesContainer);
			
			mapTile.cullSprites(intersection.rect);
			
			if (updateStatus)
			{
				if (m_CurrFingerProgressLevelId != null)
				{
					mapTile.setActiveFingerMcForLevelId(m_CurrFingerProgressLevelId);
				}
				else
				{
					mapTile.setActiveFingerMcForLevelId(null); // remove
				}
			}
		}
	}
}
