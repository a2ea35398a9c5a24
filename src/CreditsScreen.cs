/*
 * Runs the credits sequence as a scrolling map. Awake preloads the SWF libraries, and onActive,
 * reached through OnAppReady, builds the map clips, starts the credits music and arms a
 * tap-to-skip that returns to the menu. initMap creates the first credits tile and the next
 * vertical tile, eight zombies and the optional vignette masks, then sets the zoom and starts the
 * Scroller coroutine, which turns drags into damped content offsets clamped by constrainMap. Each
 * Update drifts the clouds and mist, places the lead zombie at zombiePos with the others trailing
 * along zombieWayPoints, and eases the camera toward targetCamPos by recentring screenContent
 * without a tween. The screenContent position and the m_moveOffset pair are shared state that the
 * scroller, zoom and look-at methods all rewrite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.geom;
using pumpkin.events;
using pumpkin.analytics;

public class CreditsScreen : CongaUIScreen
{
	#region MAP_SETUP
	/// <summary>
	/// Gates Update until Awake has fetched the stage.
	/// </summary>
	public bool initialised = false;
	public Stage stage;
	
	/// <summary>
	/// Scrolled layer inside inner. Its x and y are the map offset that the scroller, zoom and
	/// look-at code set and constrainMap clamps.
	/// </summary>
	public MovieClip screenContent;
	/// <summary>
	/// Zoom limits, loaded from GameConfigVO in refreshMapScaling. setZoom clamps every requested
	/// scale into this range.
	/// </summary>
	public float m_MinScale = 0f;
	public float m_MaxScale = 0f;

	public bool m_Tweening = false;

	public bool m_Narritive = false;
	
	private MovieClip m_LetterBoxMc;
	private MovieClip coins_container;
	private MovieClip level_container;
	
	private List<MovieClip> m_Mist = new List<MovieClip>();
	private MovieClip MapScreenMask_1;
	private MovieClip MapScreenMask_2;
	private MovieClip clouds;
	
	private float m_LastZoomSfxTime;
	[SerializeField] private float m_MinZoomSfxTime = 0.75f;
	
	private bool m_DragSfxPlayed;
	public float pinchZoomScale = .001f;
	/// <summary>
	/// Screen size in screenContent's local units, recomputed on zoom. constrainMap uses it to keep
	/// the map's right and bottom edges at the view edge.
	/// </summary>
	public Vector2 innerScreenSize = new Vector2();
	public Rect mapBounds;
	public bool m_mouseEnter = false;
	public bool m_mouseDown = false;
	public MovieClip mcScroll;
	public Vector2 m_mouseLatest = new Vector2();
	public Vector2 m_mouseOffset = new Vector2();
	public Vector2 m_mouseInitial = new Vector2();
	/// <summary>
	/// Target content offset that Scroller writes into screenContent. The accelerate pair is the
	/// per-frame velocity added to it.
	/// </summary>
	public float m_moveOffsetX = 0f;
	public float m_moveOffsetY = 0f;
	public float m_moveAccelerateX = 0f;
	public float m_moveAccelerateY = 0f;
	public float m_dragDistX = 0f;
	public float m_dragDistY = 0f;
	public bool m_ScrollerEnabled = false;
	public bool m_MoveToScrolling = false;
	public DisplayObjectContainer m_VignetteContainer;
	public float startTime;
	/// <summary>
	/// Time of the last counted press. Zero means no press is pending, and onPauseUp checks this
	/// before skipping.
	/// </summary>
	private float m_PauseDownTime;
	private Vector2 m_PauseDownPos;
	
	/// <summary>
	/// Last offset written to screenContent. The -1 start makes the first Scroller frame write the
	/// position.
	/// </summary>
	public float last_moveOffsetX = -1f;
	public float last_moveOffsetY = -1f;
	/// <summary>
	/// Largest pointer travel, in screen pixels, between press and release that onPauseUp still
	/// treats as a tap.
	/// </summary>
	public float touchClickDist = 5f;
	public float moveRatio = 0.5f;
	public float moveAccelDamp = 0.5f;
	
	/// <summary>
	/// Id of the tile whose path animation plays. Update hides the loading screen only while this
	/// is 0.
	/// </summary>
	public int activeTileId = -1;
	/// <summary>
	/// Live tiles and a pool of deactivated ones. setActiveTileId reuses pooled tiles before it
	/// creates new ones.
	/// </summary>
	public List<CreditMapTile> m_MapTiles = new List<CreditMapTile>();
	public List<CreditMapTile> m_FreeTiles = new List<CreditMapTile>();
	private MovieClip tilesContainer;
	public bool loadingScreenHidden;
	
	public float debugZoomScale = 0;
	public Vector3 zombiePos;
	
	/// <summary>
	/// Follower i in OnUpdateMap reads the entry 6*i places before the end of this list.
	/// </summary>
	public List<Vector2> zombieWayPoints = new List<Vector2>();
	public int zombieSampleStep = 0;
	
	public List<CreditsZombie> zombies = new List<CreditsZombie>();
	
	/// <summary>
	/// Camera goal and current eased position. OnUpdateMap lerps currCamPos toward targetCamPos and
	/// centres the view on it each frame.
	/// </summary>
	public Vector2 targetCamPos;
	public Vector2 currCamPos;
	
	void Awake()
	{
		initialised = true;
		GameConfigVO.instance.applyRendererQuality();
		stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		// The preloads that follow load the libraries from which initMap and the tiles build their
		// clips.
		MovieClipPlayer.registerGlobalLinkage(typeof(MapMarker));
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.LEVELINFO_SWF);
		//blood-splat clips
		MovieClipPlayer.preloadSWF ("swf/blood.swf");
		
		MovieClipPlayer.preloadSWF ("swf/ui/credits_shared.swf");
		// Font patches are applied only when the behaviour exists and is enabled.
		if (GameFontPatchesBehaviour.instance && GameFontPatchesBehaviour.instance.enabled)
		{
			GameFontPatchesBehaviour.instance.applyAll();
		}
		
		if (LoadingScreenComponent.instance)
		{
			LoadingScreenComponent.instance.handleLevelChangeAwake();			
		}

	}
	
	/// <summary>
	/// Builds the map through onActive.
	/// </summary>
	public void OnAppReady()
	{
		this.onActive();
	}
	
	/// <summary>
	/// Builds the display tree and starts interaction. createMapTiles must run before
	/// refreshMapScaling, because constrainMap reads the mapBounds that it sets.
	/// </summary>
	public void initMap(bool handledLevelLookAt = false)
	{
		this.screen = new MovieClip(GameConstants.MAP_SCREEN_MC);
		this.stage.addChild(screen);
		this.screen.dispatchEvent(new LayoutGUIEvent(false, false));
		this.mcl = this.screen.movieClipLayout;

		// A second full-screen clip for the credits content is stacked above the map on the stage.
		var creditsScreen = new MovieClip(GameConstants.CREDITS_SCREEN_MC);
		this.stage.addChild(creditsScreen);
		creditsScreen.dispatchEvent(new LayoutGUIEvent(false, false));



		
		this.inner = this.screen.getChildByName<MovieClip>("inner");

		
		this.screenContent = this.inner.getChildByName<MovieClip>("content");
		this.tilesContainer = this.screenContent.getChildByName<MovieClip>("tiles");
		
		
		this.interactionManager = new ScreenAutoDirInteractionManager(this.inner, null, null);
		
		// The vignette is optional, so refreshMapScaling null-checks both masks. The first mask
		// darkens at 0.9 alpha. The second adds a faint blue wash and is offset by -10 and scaled
		// 0.1 larger.
		if (GameConfigVO.instance.enableMapVignette){
			this.m_VignetteContainer = new DisplayObjectContainer();
			this.stage.addChild(this.m_VignetteContainer);
			
			this.MapScreenMask_1 = new MovieClip("swf/ui/conga_map.swf:MapScreenMask1");
			this.MapScreenMask_1.colorTransform = new Color(0,0,0,0.9f);
			this.m_VignetteContainer.addChild(this.MapScreenMask_1);
			this.MapScreenMask_1.mouseEnabled = false;
			
			this.MapScreenMask_2 = new MovieClip("swf/ui/conga_map.swf:MapScreenMask1");
			this.MapScreenMask_2.blendMode = BlendMode.ADD;
			this.MapScreenMask_2.colorTransform = new Color(0,0,0.5f,0.15f);
			this.MapScreenMask_2.mouseEnabled = false;
			this.MapScreenMask_2.x = -10f;
			this.MapScreenMask_2.y = -10f;
			this.m_VignetteContainer.addChild(this.MapScreenMask_2);
		}

		
		// Decorative layers get mouseEnabled false so they do not take mouse events.
		this.clouds = screenContent.getChildByName<MovieClip>("clouds");
		this.clouds.mouseEnabled = false;
		
		this.m_Mist.Add( screenContent.getChildByName<MovieClip>("mist1") );
		this.m_Mist.Add( screenContent.getChildByName<MovieClip>("mist2") );
		this.m_Mist.Add( screenContent.getChildByName<MovieClip>("mist3") );
		this.m_Mist.Add( screenContent.getChildByName<MovieClip>("mist4") );
		
		// Mist clips that are absent are skipped here and in Update.
		for (var i = 0; i < m_Mist.Count; i++ )
		{
			if ( m_Mist[i] != null)
			{
				m_Mist[i].mouseEnabled = false;
			}
		}
		
		this.createMapTiles();

		this.refreshMap();
		this.refreshMapScaling();

		
		// Scroller registers the content drag listeners on its first step.
		this.startScroller();
		
		this.stage.addEventListener(CEvent.RESIZE, onStageResize );
		
		// Keeps the loading screen above the new clips until Update hides it.
		LoadingScreenComponent.instance.forceLoadingScreenTop();
	}
	
	private void refreshMap()
	{
		
	}
	
	private void onScreenContentXYChanged()
	{

	}
	
	private void onStageResize( CEvent e )
	{
		refreshMapScaling();
	}
	
	private void refreshMapScaling()
	{
		// Masks are scaled from a 1023-unit art size to the screen. For example, a 2046x1023
		// screen gives scale 2 by 1.
		if (this.MapScreenMask_1 != null)
		{
			this.MapScreenMask_1.scaleX = Screen.width / 1023f;
			this.MapScreenMask_1.scaleY = Screen.height / 1023f;
		}
		if (this.MapScreenMask_2 != null)
		{
			// Mask 2 is only created together with mask 1, so mask 1 is set here.
			this.MapScreenMask_2.scaleX = this.MapScreenMask_1.scaleX + 0.1f;
			this.MapScreenMask_2.scaleY = this.MapScreenMask_1.scaleY + 0.1f;
		}
		
		
		this.innerScreenSize = this.inner.globalToLocal( new Vector2(Screen.width, Screen.height) );
		this.m_MinScale = GameConfigVO.instance.minMapScale;
		this.m_MaxScale = GameConfigVO.instance.maxMapScale;
		float longSide = (((Screen.width <= Screen.height)) ? Screen.height : Screen.width);
		// Default zoom is 0.5 * longSide / 1024 times the config factor, centred on the screen. A
		// 2048-pixel long side gives 1.0 * factor and a 1024 side gives 0.5 * factor, before
		// setZoom clamps it.
		setZoom(0.5f / (1024f / longSide) * GameConfigVO.instance.defaultMapScaleFactor , new Vector2((float)(Screen.width/2), (float)(Screen.height/2)));
		this.constrainMap();
	}

	public void startScroller()
	{
		// StartCoroutine runs Scroller up to its first yield, so the listeners are in place before
		// the clamp.
		StartCoroutine( this.Scroller() );
		this.constrainMap();
	}

	
	public override void onActive()
	{
		// Runs initMap first because everything after it assumes that screen exists. The mouse
		// listeners added at the end are the skip gesture.
		this.initMap(false);

		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		playerProgress.validate();
		MapService.instance.ensureFirstLevelUnlocked();
		this.refreshMap();

		this.screen.visible = true;
		if (this.m_VignetteContainer != null)
		{
			this.m_VignetteContainer.visible = true;
		}

		CongaUIController.instance.fadeOut();

		GameSoundManager.instance.playMusic(SfxConstants.MUSIC_CREDITS);
		
		
		Analytics.track( GameConstants.TRACK_SCREEN, Tweener.Hash( "name", "Credits") );
		
		// startTime anchors both the 5-second skip lock and the SkipCredits timing.
		startTime = Time.time;
		stage.addEventListener(MouseEvent.MOUSE_DOWN, onPauseDown);
		stage.addEventListener(MouseEvent.MOUSE_UP, onPauseUp);
	}
	
	private void onPauseDown(CEvent e)
	{
		// Presses in the first 5 seconds after onActive are ignored. m_PauseDownTime then stays 0,
		// and the matching release does nothing.
		if (Time.time - startTime < 5.0f) {
			return;
		}
		
		m_PauseDownTime = Time.time;
		m_PauseDownPos = Input.mousePosition;
	}
	
	private void onPauseUp(CEvent e)
	{
		// A release leaves the screen only when it ends a counted press that did not drag.
		if (m_PauseDownTime <= 0f) {
			return;
		}
		m_PauseDownTime = 0f;
		// A release more than touchClickDist pixels from the press (5 by default) counts as a drag
		// and keeps the credits running.
		if (Vector2.Distance(Input.mousePosition, m_PauseDownPos) > touchClickDist) {
			return;
		}
		// Listeners are removed before leaving so that a second tap cannot start another menu
		// load.
		stage.removeEventListener(MouseEvent.MOUSE_DOWN, onPauseDown);
		stage.removeEventListener(MouseEvent.MOUSE_UP, onPauseUp);
		backToMenu();
	}
	
	public void backToMenu()
	{
		Debug.Log("backToMenu");
		// The menu level loads only when the loading screen reports completion. The sound and the
		// SkipCredits event, which carries the seconds since onActive, are sent without waiting.
		LoadingScreenComponent.instance.showLevelLoading().OnComplete( delegate()
        {
            MenuOptionsVO menuOptionsVO = new MenuOptionsVO("map");
            CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, menuOptionsVO);
		});
        GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
        Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", "SkipCredits", "t", (Time.time - startTime)));
	}
		
	
	private void OnAllUp(CInputEvent e)
	{
		this.m_Tweening = false;
	}
	
	
	public override void Update()
	{
		if (!initialised) return;

		base.Update();

		//move clouds continually
		if (this.clouds != null)
		{
			// Clouds drift 15 units/s right and 5 down, and mist moves 75 right. The mist moves
			// only when the clouds clip exists.
			float speed = 15f;
			float speed2 = 5f;
			this.clouds.x += speed * Time.deltaTime;
			this.clouds.y += speed2 * Time.deltaTime;
			
			speed = 75f;
			for (var i = 0; i < m_Mist.Count; i++ )
			{
				if (m_Mist[i] != null)
				{
					m_Mist[i].x += speed * Time.deltaTime;
				}
			}
		}

		OnUpdateMap();
		
		// Hides the loading screen once, after the first tile's path animation passes frame 25.
		// loadingScreenHidden prevents repeats.
		if (!loadingScreenHidden && activeTileId == 0) {
			var tile = getByTileId(activeTileId);
			if (tile != null && tile.path_mc.currentFrame > 25) {
				LoadingScreenComponent.instance.hideLoadingScreenModal(1.0f);
				loadingScreenHidden = true;
			}
		}
	}
		
		
	private void setZoom(float newScale, Vector2 screenPos)
	{
		// Zooms about a screen point. It records the map point under screenPos, applies the
		// clamped scale to inner, then setZoomPos puts that point back under screenPos. Velocity
		// is zeroed so coasting stops at the zoom.
		this.debugZoomScale = newScale;
		this.m_moveAccelerateX = 0f;
		this.m_moveAccelerateY = 0f;
		if (newScale < this.m_MinScale)
		{
			newScale = this.m_MinScale;
		}
		else if (newScale > this.m_MaxScale)
		{
			newScale = this.m_MaxScale;
		}
		Vector2 mapPos = this.screenContent.globalToLocal( screenPos );
		this.inner.scaleX = newScale;
		this.inner.scaleY = newScale;
		
		// innerScreenSize is measured with the content at the origin so that it reflects only the
		// scale. The old position is then restored.
		Vector2 currXY = new Vector2(this.screenContent.x, this.screenContent.y);
		this.screenContent.x = 0f;
		this.screenContent.y = 0f;
		this.innerScreenSize = this.screenContent.globalToLocal( new Vector2(Screen.width, Screen.height) );
		this.screenContent.x = currXY.x;
		this.screenContent.y = currXY.y;
		
		onScreenContentXYChanged();
		
		this.setZoomPos(mapPos, screenPos);
	}
	
	//MAP SCALING
	
	private IEnumerator Scroller()
	{
		// Per-frame drag loop that never ends. All four content mouse events feed onScrollEvent,
		// which sets the flags read below.
		screenContent.addEventListener (MouseEvent.MOUSE_DOWN, onScrollEvent);
		screenContent.addEventListener (MouseEvent.MOUSE_UP, onScrollEvent);
		screenContent.addEventListener (MouseEvent.MOUSE_LEAVE, onScrollEvent);
		screenContent.addEventListener (MouseEvent.MOUSE_ENTER, onScrollEvent);
		
		while ( true ) 
		{
			// While a look-at tween owns screenContent, the loop only waits and skips
			// constrainMap.
			if (this.m_MoveToScrolling) {
				yield return 0;
				continue;
			}

			// The pointer delta is tracked in the parent's coordinates, and only while the pointer
			// is over the content.
			if (this.m_mouseEnter)
			{
				this.m_mouseOffset.x = this.screenContent.parent.mouseX - this.m_mouseLatest.x;
				this.m_mouseOffset.y = this.screenContent.parent.mouseY - this.m_mouseLatest.y;
				this.m_mouseLatest.x = this.screenContent.parent.mouseX;
				this.m_mouseLatest.y = this.screenContent.parent.mouseY;
			}
			bool move = true;
			// Dragging needs the button down and the pointer inside, and it stops while a modal is
			// open.
			if (!this.m_mouseDown || !this.m_mouseEnter)
			{
				move = false;
			}
			if (move && CongaUIController.instance.hasModal())
			{
				move = false;
			}
			if (!this.m_Tweening)
			{
				if (move)
				{
					// While dragging, velocity moves toward the pointer delta. With moveRatio 0.5
					// and a steady delta of 10, it goes 5, 7.5, 8.75, approaching 10.
					this.m_moveAccelerateX = (this.m_mouseOffset.x + this.m_moveAccelerateX) * this.moveRatio;
					this.m_moveOffsetX += this.m_moveAccelerateX;
					this.m_moveAccelerateY = (this.m_mouseOffset.y + this.m_moveAccelerateY) * this.moveRatio;
					this.m_moveOffsetY += this.m_moveAccelerateY;
					
					if ( this.m_mouseDown && !this.m_DragSfxPlayed)
					{
						this.m_DragSfxPlayed = true;
					}
					
				}
				else
				{
					// After release, velocity decays by moveAccelDamp each frame (8, 4, 2, 1 with
					// 0.5), so the map coasts to a stop.
					this.m_moveAccelerateX *= this.moveAccelDamp;
					this.m_moveOffsetX += this.m_moveAccelerateX;
					this.m_moveAccelerateY *= this.moveAccelDamp;
					this.m_moveOffsetY += this.m_moveAccelerateY;
				}
				this.m_dragDistX += this.m_moveAccelerateX;
				this.m_dragDistY += this.m_moveAccelerateY;
				
				var mapMoved = false;
				// Only changed offsets are written, and a write fires onScreenContentXYChanged.
				if (this.m_moveOffsetX != this.last_moveOffsetX)
				{
					this.last_moveOffsetX = this.m_moveOffsetX;
					this.screenContent.x = this.m_moveOffsetX;
					
					mapMoved = true;
				}
				if (this.m_moveOffsetY != this.last_moveOffsetY)
				{
					this.last_moveOffsetY = this.m_moveOffsetY;
					this.screenContent.y = this.m_moveOffsetY;
					
					mapMoved = true;
				}
				
				if (mapMoved)
					onScreenContentXYChanged();
				
				// Marks the scroller idle once the button is released and the X velocity is at or
				// below 0.001.
				if (!this.m_mouseDown && this.m_moveAccelerateX <= 0.001f)
				{
					this.m_ScrollerEnabled = false;
				}
			}
			// The clamp runs every untweened frame, so neither dragging nor coasting leaves the
			// bounds.
			this.constrainMap();
			yield return 0;
		}
	}


	private void constrainMap(float padding = 0)
	{
		// Keeps x at or below -padding on the left. On the right it stops x where the map's edge
		// meets the view. With width 2048 and innerScreenSize.x 800, x stays within [-1248, 0].
		// Move offsets are synced so that Scroller does not push past the limit.
		if (this.screenContent.x > 0 - padding)
		{
			this.m_moveOffsetX = 0 - padding;
			this.screenContent.x = this.m_moveOffsetX;
			onScreenContentXYChanged();
		}
		else if (((-this.screenContent.x + this.innerScreenSize.x) >= this.mapBounds.width))
		{
			this.m_moveOffsetX = -this.mapBounds.width + this.innerScreenSize.x;
			this.screenContent.x = this.m_moveOffsetX;
			onScreenContentXYChanged();
		}
		if (this.screenContent.y > 0 - padding)
		{
			this.m_moveOffsetY = 0 - padding;
			this.screenContent.y = this.m_moveOffsetY;
			onScreenContentXYChanged();
		}
		else if ((-this.screenContent.y + this.innerScreenSize.y) >= this.mapBounds.height)
		{
			this.m_moveOffsetY = -this.mapBounds.height + this.innerScreenSize.y;
			this.screenContent.y = this.m_moveOffsetY;
			onScreenContentXYChanged();
		}
	}
	
	
	
	
	
	//MAP DRAG
	
	private void onScrollEvent(CEvent ev)
	{
		// The cast expects only MouseEvents, which are the only events Scroller registers here.
		MouseEvent me = ev as MouseEvent;
		
		// A press during a tween is ignored. Otherwise drag state restarts from the current
		// pointer, so the first delta is zero.
		if (me.type == MouseEvent.MOUSE_DOWN && !this.m_Tweening)
		{
			this.m_dragDistX = this.m_dragDistY = 0f;
			this.m_mouseInitial.x = this.m_mouseLatest.x = this.screenContent.parent.mouseX;
			this.m_mouseInitial.y = this.m_mouseLatest.y = this.screenContent.parent.mouseY;
			this.m_mouseOffset.x = 0f;
			this.m_mouseOffset.y = 0f;
			this.m_moveAccelerateX = 0f;
			this.m_moveAccelerateY = 0f;
			this.m_mouseDown = true;
			this.m_ScrollerEnabled = true;
			// The stage-level release listener ends the drag even when the button comes up off the
			// content.
			this.stage.addEventListener(MouseEvent.MOUSE_UP, onScrollStageUp);

		}
		else if (me.type == MouseEvent.MOUSE_ENTER)
		{
			this.m_mouseEnter = true;
		}
		else if (me.type == MouseEvent.MOUSE_UP)
		{
			// Same cleanup as onScrollStageUp, including removing its listener.
			this.stage.removeEventListener(MouseEvent.MOUSE_UP, onScrollStageUp);
			this.m_mouseDown = false;
			this.m_mouseOffset.x = 0f;
			this.m_mouseOffset.y = 0f;
			this.m_DragSfxPlayed = false;
		}
		else if (me.type == MouseEvent.MOUSE_LEAVE)
		{
			this.m_mouseEnter = false;
		}
	}
	
	
	//same as onScrollEvent however is only added when user goes outside of click area to continue drag, but must be killed when mouse up.
	private void onScrollStageUp(CEvent ev)
	{
		this.stage.removeEventListener(MouseEvent.MOUSE_UP, onScrollStageUp);
		this.m_mouseDown = false;
		this.m_mouseOffset.x = 0f;
		this.m_mouseOffset.y = 0f;
		this.m_DragSfxPlayed = false;
	}

	private void resetScroll()
	{
		// Drops all drag state and copies the content's position into both offset pairs, so
		// Scroller's next frame writes nothing and starts from rest.
		this.m_ScrollerEnabled = false;
		this.m_mouseDown = false;
		this.m_mouseEnter = false;
		this.m_dragDistX = this.m_dragDistY = 0f;
		this.m_mouseInitial.x = this.m_mouseLatest.x = this.screenContent.parent.mouseX;
		this.m_mouseInitial.y = this.m_mouseLatest.y = this.screenContent.parent.mouseY;
		this.m_mouseOffset.x = 0f;
		this.m_mouseOffset.y = 0f;
		this.m_moveAccelerateX = 0f;
		this.m_moveAccelerateY = 0f;
		
		this.m_moveOffsetX = this.screenContent.x;
		this.m_moveOffsetY = this.screenContent.y;
		this.last_moveOffsetX = this.screenContent.x;
		this.last_moveOffsetY = this.screenContent.y;
	}
	
	public TweenerObj setLookAtPosCenter(Vector2 pos, bool tween = true)
	{
		float newX = 0f;
		float newY = 0f;
		
		// Centres map point pos in the camera view as -pos plus half the camera size divided by
		// the screen and inner scales. For pos (1000, 4000), a 1024x768 camera and scales 1 and
		// 0.5, the result is (24, -3232).
		newX = -pos.x;
		newY = -pos.y;
		
		Vector2 halfScreen = new Vector2(UnityEngine.Camera.main.pixelRect.width / 2, UnityEngine.Camera.main.pixelRect.height / 2);
		newX += halfScreen.x / this.screen.scaleX / this.inner.scaleX;
		newY +=  halfScreen.y / this.screen.scaleY / this.inner.scaleY;
		
		if (tween) {
			this.resetScroll();

			this.m_moveOffsetX = newX;
			this.m_moveOffsetY = newY;
			// Speed is 1000 units per second, so a 500-unit move takes 0.5 s. Existing content
			// tweens are removed first so that a new call replaces a running one.
			var speed = 1000f;
			var dist = Vector2.Distance( new Vector2(this.screenContent.x, this.screenContent.y),
				new Vector2( this.m_moveOffsetX, this.m_moveOffsetY ) );
			var time = dist / speed;
			
			// Both flags keep Scroller from writing the content while the tween runs. constrainMap
			// still runs on every tween update.
			this.m_Tweening = true;
			this.m_MoveToScrolling = true;

			Tweener.removeTweens(this.screenContent);
			return Tweener.addTween(this.screenContent, 
				Tweener.Hash(
				"x", newX, "y", newY,"time", time,
				"transition", Tweener.TransitionType.easeOutQuad)).OnComplete (delegate()
			{
				this.m_Tweening = false;
				this.m_MoveToScrolling = false;
			}).OnUpdate (delegate()
			{
				this.constrainMap();
			});
		} else {
			// The immediate path writes the position and syncs the last offsets so that Scroller
			// sees no change.
			this.resetScroll();

			this.m_moveOffsetX = newX;
			this.m_moveOffsetY = newY;
			this.screenContent.x = this.m_moveOffsetX;
			this.screenContent.y = this.m_moveOffsetY;
			this.last_moveOffsetX = this.m_moveOffsetX;
			this.last_moveOffsetY = this.m_moveOffsetY;

			this.onScreenContentXYChanged();
		}

		// Reached only when tween is false.
		return null;
	}
	
	public void setZoomPos(Vector2 mapPos, Vector2 screenPos)
	{
		// Same formula as setLookAtPosCenter, applied to any screen point and without a tween.
		// mapPos (500, 300), screenPos (400, 300), screen scale 1 and inner scale 0.5 give the
		// offset (300, 300).
		this.m_moveOffsetX = -mapPos.x;
		this.m_moveOffsetY = -mapPos.y;
		this.m_moveOffsetX += screenPos.x / this.screen.scaleX / this.inner.scaleX;
		this.m_moveOffsetY += screenPos.y / this.screen.scaleY / this.inner.scaleY;
		
		this.screenContent.x = this.m_moveOffsetX;
		this.screenContent.y = this.m_moveOffsetY;
		
		this.onScreenContentXYChanged();
	}
	#endregion
	
	
	#region MAP_TILES
	private void createMapTiles() {
		int o;
		
		// Destroys any earlier tiles, then builds the first tile from CREDITS_MC, giving markers 0
		// to 4 the values 1 to 5.
		for (o = 0; o < m_MapTiles.Count; o++) {
			m_MapTiles[o].destroy();
		}
		m_MapTiles.Clear();

		
		int tileId = 0;
		int tileV = 0;

		CreditMapTile tile = new CreditMapTile(GameConstants.CREDITS_MC);
		tile.credits = this;
		tile.tileId = 0;
		m_MapTiles.Add(tile);
		tile.setActiveWithParent(true, this.tilesContainer);
		tile.addCivToMarker(0, 1);
		tile.addCivToMarker(1, 2);
		tile.addCivToMarker(2, 3);
		tile.addCivToMarker(3, 4);
		tile.addCivToMarker(4, 5);
		
		setActiveTileId(0, 0);
		

		
		// Width spans tileV + 1 tiles, which is one tile since tileV is 0.
		this.mapBounds = new Rect(0, 0, (tileV+1) * MapTileIndex.tileSize.x, 1000000);

		// Only the first zombie gets true. OnUpdateMap places it at zombiePos, and the other seven
		// trail it.
		for (int i = 0;i < 8;i++) {
			CreditsZombie zombie = new CreditsZombie(this, i == 0);
			zombies.Add(zombie);
			screenContent.addChild(zombie);
		}
	}

	public void setActiveTileId(int tileId, int fromTileId)
	{
		activeTileId = tileId;
		int o;
		//remove farther tiles
		for (o = 0; o < m_MapTiles.Count; o++) {
			if (m_MapTiles[o].tileId == 0) {
				continue;
			}
			if (m_MapTiles[o].tileId < tileId - 2) {
				m_FreeTiles.Add(m_MapTiles[o]);
				m_MapTiles[o].setActiveWithParent(false, this.tilesContainer);
				m_MapTiles.Remove(m_MapTiles[o]);
			}
		}
		
		
		//add new tiles
		int i;
		int otid;
		CreditMapTile newTile;
		
		// Ensures tiles tileId and tileId + 1 exist, each placed 8192 units down per id.
		for (i = 0; i < 2; i++) {
			otid = tileId + i;
			
			if (getByTileId(otid) == null) {
				newTile = null;
				
				// Pooled tiles are reused before a new CREDITS_VTILE_MC tile is created.
				if (m_FreeTiles.Count > 0) {
					newTile = m_FreeTiles[0];
					m_FreeTiles.RemoveAt(0);
				} else {
					newTile = new CreditMapTile(GameConstants.CREDITS_VTILE_MC);
				}
				
				newTile.credits = this;
				newTile.tileId = otid;
				newTile.y = otid * 8192;
				newTile.setActiveWithParent(true, this.tilesContainer);
				newTile.onRefreshMapState();
				
				m_MapTiles.Add(newTile);
			}
		}
		
		var tile = getByTileId(activeTileId);
		// Restarts the active tile's path animation, whose frame Update watches to hide the
		// loading screen.
		tile.path_mc.gotoAndPlay(1);
	}


	
	private CreditMapTile getByTileId(int id)
	{
		// Linear search. It returns null when no live tile has the id, which setActiveTileId uses
		// to decide what to create.
		for (int i = (0); i < m_MapTiles.Count; i++)
		{
			if (m_MapTiles[i].tileId == id) return m_MapTiles[i];
		}
		return null;
	}
	
	
	
	
	void OnUpdateMap() {
		// With no zombies, the camera easing below is skipped as well.
		if (zombies.Count <= 0) {
			return;
		}
		
		for (int i = 0;i < zombies.Count;i++) {
			var zombie = zombies[i];
			if (i == 0) {
				zombie.x = zombiePos.x;
				zombie.y = zombiePos.y;
			} else {
				// Follower i trails 6*i samples behind the end. With 100 points, follower 3 reads
				// index 82. Negative indices clamp to 0, and an empty list skips the follower.
				int sampleId = zombieWayPoints.Count - i * 6;
				if (sampleId < 0) {
					sampleId = 0;
				}
				if (sampleId >= zombieWayPoints.Count) {
					continue;
				}
			
				Vector3 lerpPos = zombieWayPoints[sampleId];
			
				// The first sample snaps the follower into place instead of sliding it from the
				// origin.
				if (!zombie.initPos) {
					zombie.initPos = true;
					zombie.currLerpPos = lerpPos;
				}
			
				// Closes 10*deltaTime of the gap each frame, about a sixth at 60 fps.
				zombie.currLerpPos = Vector2.Lerp(zombie.currLerpPos, lerpPos, Time.deltaTime * 10f);
				zombie.x = zombie.currLerpPos.x;
				zombie.y = zombie.currLerpPos.y;
			}
			
			// Facing comes from the angle between the current position and prevPos, mapped to a
			// body-direction frame.
			float transformedAngle =  pumpkin.geom.Angle.normaliseAngleDeg(pumpkin.geom.Angle.angleBetweenDeg(new Vector2(zombie.x, zombie.y), zombie.prevPos));
			var dir = zombie.getZombieBodyDirection(transformedAngle);
			zombie.gotoAndStop(dir);
		}
		
		// The camera closes deltaTime of the gap each frame. It recentres without a tween, which
		// also runs resetScroll and clears any drag state.
		currCamPos = Vector2.Lerp(currCamPos, targetCamPos, Time.deltaTime);
		setLookAtPosCenter(currCamPos, false);
	}
	#endregion
}
