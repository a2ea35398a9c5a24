/*
 * Runs the end-of-level results panel. On first activation it slides in a title and the panel,
 * then chains coroutines that move a lid panel between named marker positions. Those coroutines
 * award unclaimed mission stars, count collected pickups into a coin stash and count the
 * end-of-run chain length, then reveal the action buttons. setLevelInfoWithStats must supply
 * m_LevelInfo and m_LevelStats before onActive, because the sequence reads both throughout. On
 * success the buttons either cash coins straight into player progress or bank them for the gamble
 * level. On failure they retry or exit. alreadyOpen, m_Tweening and m_Done decide whether a later
 * activation replays the reveal and which button press is accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin;
using pumpkin.analytics;
using pumpkin.core.net;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.ui;
using UnityEngine;

/// <summary>
/// Child clips are looked up once in Awake and kept in fields. Later coroutines move, fade and
/// reparent them, so they share this state, and each step leaves clips where the next step expects
/// them.
/// </summary>
public class LevelEndScreen : CongaUIScreen {
	private MovieClip fb_btn;
	private MovieClip tw_btn;
	private MovieClip back_btn;
	private MovieClip cashin_btn;
	private MovieClip gamble_btn;
	private MovieClip title_container;
	private MovieClip lid_container;
	private MovieClip hand_left;
	private MovieClip hand_right;
	private MovieClip stash_container;
	private MovieClip zombiecnt_container;
	private MovieClip coins_container;

	private MovieClip fail_1;
	private MovieClip fail_2;
	private MovieClip fail_3;
	
	private MovieClip shop_btn;
	private MovieClip overlayScreen;


	/// <summary>
	/// Set to true only at the end of slideShowButons. While false, onActive uses a screenshot
	/// backdrop, onActiveImpl sends the level analytics event and resets the counters, and the
	/// counting sequence starts after the slide-in.
	/// </summary>
	public bool alreadyOpen = false;
	private MapLevelInfoVO m_LevelInfo;
	private LevelStatsVO m_LevelStats;

	/// <summary>
	/// Set by onBackToMap, by onRetry and before the menu reload, and never cleared in this class.
	/// Once true, all four result buttons ignore presses.
	/// </summary>
	bool m_Tweening = false;

	/// <summary>
	/// Summed from pickup coin values in slideCountCollections, then paid through incCoins by
	/// OnCashin or OnSurvivalCashinConfirm after the stash container's flight tween finishes.
	/// </summary>
	private int stashCoinsReward;
	/// <summary>
	/// Holds coins earned on the gamble path instead of adding them to the player's total.
	/// gambleInDone passes this value to the gamble level as gambleReward.
	/// </summary>
	private int gambleTotalCoins;

	/// <summary>
	/// These flags mirror the intended visibility, so onUpdateRotationUIState can reapply it after
	/// a layout profile change alters the clips.
	/// </summary>
	private bool shop_btn_visible;
	private bool coins_container_visible;
	
	/// <summary>
	/// Set by the first accepted cash-in, gamble, retry or exit press. Once true, the other exit
	/// buttons and the store button do nothing.
	/// </summary>
	private bool m_Done = false;
	
	/// <summary>
	/// Created lazily on this GameObject by takeScreenshot and reused on later captures.
	/// </summary>
	private ScreenCaptureSession m_CaptureSession;
	public LevelEndScreen() {
		
	}

	/// <summary>
	/// Unity calls this before the screen is used. The screen is built hidden and parented to the
	/// overlay stage, and only becomes visible in onActiveImpl.
	/// </summary>
	private void Awake() {
		_createLocalFade();
		
		screen = new MovieClip(GameConstants.LEVEL_END_MC);
		screen.visible = false;
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);
		// A layout profile change can reset clip visibility, so the handler restores the shop and
		// coins visibility from the mirrored flags.
		screen.addEventListener("LayoutGUIProfileChange", onUpdateRotationUIState);
		
		inner = screen.getChildByName<MovieClip>("inner");
		mcl = screen.movieClipLayout;

		// Runs before any child of inner is tweened or repositioned, so the cached properties
		// describe the authored layout.
		MovieClipLayoutUtils.cacheScreenOriginalProps(inner, null);
		coins_container = screen.getChildByName<MovieClip>("coins_container");
		back_btn = inner.getChildByName<MovieClip>("back_btn");
		cashin_btn = inner.getChildByName<MovieClip>("cashin_btn");
		gamble_btn = inner.getChildByName<MovieClip>("gamble_btn");
		// The store button starts hidden. Only slideShowButons shows it, and only when
		// enableLevelEndStore is on.
		shop_btn = ScreenUtils.createButtonWithLabel(this.screen, "shop_btn", "STORE", this.onStore);
		shop_btn.visible = false;
		
		fb_btn = inner.getChildByName<MovieClip>("fb_btn");
		tw_btn = inner.getChildByName<MovieClip>("tw_btn");
		
		title_container = inner.getChildByName<MovieClip>("title_container");
		lid_container = inner.getChildByName<MovieClip>("lid_container");
		// The lid is stopped so its frame is always chosen explicitly: frame 2 holds the plain
		// counters and frame 1 the mission rows.
		lid_container.stop();
		hand_left = inner.getChildByName<MovieClip>("hand_left");
		hand_right = inner.getChildByName<MovieClip>("hand_right");
		stash_container = inner.getChildByName<MovieClip>("stash_container");
		zombiecnt_container = inner.getChildByName<MovieClip>("zombiecnt_container");
		
		fail_1 = inner.getChildByName<MovieClip>("fail_1");
		fail_2 = inner.getChildByName<MovieClip>("fail_2");
		fail_3 = inner.getChildByName<MovieClip>("fail_3");
		
		// Both share handlers only bounce the button and play a sound.
		ScreenUtils.createButton(fb_btn, onFacebookShareLevel);
		ScreenUtils.createButton(tw_btn, onTwitterShareLevel);
		
		// Both mirrored flags are still false here, so this call hides the shop button and the
		// coins display until the sequence reveals them.
		onUpdateRotationUIState();
	}

	/// <summary>
	/// The event parameter is optional so Awake can call this directly as well as through the
	/// layout listener.
	/// </summary>
	void onUpdateRotationUIState(CEvent e = null) {
		shop_btn.visible = shop_btn_visible;
		coins_container.visible = coins_container_visible;
	}
	
	/// <summary>
	/// There are three paths. A reopen goes straight to onActiveImpl. A first open with a HUD
	/// captures a frame first. A first open without a HUD skips the capture.
	/// </summary>
	public override void onActive() {
		if (alreadyOpen) {
			onActiveImpl();
		} else if (HUD.instance) {
			// The reveal runs inside the capture callback, so the panel only appears after the
			// frame is available. If the capture returns no frames, the scene is left running and
			// the reveal still happens.
			this.takeScreenshot().onComplete += delegate(CaptureResult capRes) {
				if (capRes.frames.Length > 0) {
					// disable all movie clip behaviours
					foreach (MovieClipBehaviour movieClipBehaviour in FindObjectsOfType(typeof(MovieClipBehaviour))) {
						movieClipBehaviour.enabled = false;
					}
					foreach (Renderer renderer in FindObjectsOfType(typeof(Renderer))) {
						renderer.enabled = false;
					}
					
					Bitmap screenshotbitmap = new Bitmap(capRes.frames[0]);
					Stage stage = MovieClipOverlayCameraBehaviour.instance.stage;
					HUD.instance.screenMc.visible = false;
					HUD.instance.enabled = false;
					stage.addChild(screenshotbitmap);
					// Index 0 puts the bitmap beneath every stage child. Moving the screen to the
					// last index keeps the panel above the bitmap.
					stage.setChildIndex(screenshotbitmap, 0);
					stage.setChildIndex(screen, stage.numChildren - 1);
				}
				this.onActiveImpl();
			};
		} else {
			this.onActiveImpl();
		}
	}

	/// <summary>
	/// The caller subscribes to onComplete on the returned session. The callback passed to
	/// captureFrame here is intentionally empty.
	/// </summary>
	public ScreenCaptureSession takeScreenshot() {
		// This uses Unity's object-to-bool conversion, so a destroyed component also counts as
		// missing and is recreated.
		if (!m_CaptureSession) {
			m_CaptureSession = gameObject.AddComponent<ScreenCaptureSession>();
		}
		m_CaptureSession.captureNextFrame = true;
		m_CaptureSession.captureFrame(delegate(CaptureResult obj) {
		});
		return m_CaptureSession;
	}

	/// <summary>
	/// Sets up the title, the buttons and the slide-in of inner. On first open, the tween
	/// completion starts the counting chain through onActivateTransitionComplete.
	/// </summary>
	public void onActiveImpl() {
		// Keeps the default confirm button from acting during the reveal. slideShowButons turns it
		// back on.
		isDefaultConfirmButtonAvailable = false;
		localFadeIn(null, 0.7f, false);
		screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));

		title_container.stop();
		MovieClip completed_mc;
		string analEvent = "?";

		// Success shows title frame 1 with CASH IN and GAMBLE. Failure shows frame 2 with RETRY or
		// REPLAY and EXIT. Both failure branches bind the same handlers and only the label
		// differs.
		if (m_LevelStats.primaryMissionCompleted) {
			analEvent = GameConstants.TRACK_LEVEL_COMPLETE;

			title_container.setFrameForce(1);
			completed_mc = title_container.getChildByName<MovieClip>("complete_title_mc");

			GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_SLIDE_IN_POSITIVE1);

			ScreenUtils.createButtonWithLabel(cashin_btn, "CASH IN", onCashIn);
			ScreenUtils.createButtonWithLabel(gamble_btn, "GAMBLE", onGamble);

		} else {
			analEvent = GameConstants.TRACK_LEVEL_FAIL;

			title_container.setFrameForce(2);
			completed_mc = title_container.getChildByName<MovieClip>("over_title_mc");

			GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_SLIDE_IN_NEGATIVE1);

			if (m_LevelStats.lastWasSkirmish) {
				ScreenUtils.createButtonWithLabel(cashin_btn, "REPLAY", onRetry);
				ScreenUtils.createButtonWithLabel(gamble_btn, "EXIT", onBackToMap);
			} else {
				ScreenUtils.createButtonWithLabel(cashin_btn, "RETRY", onRetry);
				ScreenUtils.createButtonWithLabel(gamble_btn, "EXIT", onBackToMap);
			}
		}

		// In kiosk mode the default confirm goes to gamble_btn, which is GAMBLE after a win and
		// EXIT after a loss.
		if (GameConfigVO.instance.kiosMode) {
			defaultConfirmButton = gamble_btn;
		}
		else {
			defaultConfirmButton = cashin_btn;
		}
		// The level complete or fail event is sent once per results visit, not again when the
		// screen is reactivated.
		if (!this.alreadyOpen) {
			Analytics.track(analEvent, Tweener.Hash(
				"levelId", m_LevelInfo.uniqueLevelId,
				"isCustom", m_LevelStats.lastWasCustom,
				"isSkirmish", m_LevelStats.lastWasSkirmish,
				"levelTime", m_LevelStats.lastLevelTime,
				"totalLevelTime", m_LevelStats.totalLevelTime,
				"totalSkirmishLevelTime", m_LevelStats.totalSkirmishLevelTime,
				"lastLevelRetries", m_LevelStats.lastLevelRetries,
				"lengthAtEnd", m_LevelStats.lengthAtEnd,
				"maxLength", m_LevelStats.maxLength,
				"lastMinesDisarmed", m_LevelStats.lastMinesDisarmed));
		}
		
		Tweener.removeTweens(completed_mc);
		Tweener.addTween(completed_mc, Tweener.Hash(
			"y", completed_mc.y,
			"alpha", 1,
			"time", 2.1f,
			"transition", Tweener.TransitionType.easeOutBack,
			"delay", 0.35f)).OnStart(delegate() {
		});

		completed_mc.alpha = 0;
		completed_mc.y = -(UnityEngine.Screen.height + 250);

		// The level name uses the same drop-in as the title with a later 0.85 s delay, so it lands
		// after the title.
		MovieClip level_mc = title_container.getChildByName<MovieClip>("level_title_mc");
		Tweener.removeTweens(level_mc);
		Tweener.addTween(level_mc, Tweener.Hash(
			"y", level_mc.y,
			"alpha", 1,
			"time", 2.1f,
			"transition", Tweener.TransitionType.easeOutBack,
			"delay", 0.85f));

		level_mc.alpha = 0;
		level_mc.y = -(UnityEngine.Screen.height + 250);

		// Counters, fail marks, share buttons and back button are hidden only on first open, so a
		// reopened screen keeps the results already shown.
		if (!alreadyOpen) {
			bool visible;
			
			fail_1.visible = fail_2.visible = fail_3.visible = visible = false;
			fb_btn.visible = visible;
			tw_btn.visible = visible;
			back_btn.visible = visible;
			stash_container.visible = visible;
			zombiecnt_container.visible = visible;
		}
		
		initDefaultInteraction("gamble_btn");

		// Same pattern for the whole panel: the end y is captured, then inner is pushed below the
		// screen. On first open only, the completion invokes onActivateTransitionComplete 0.1 s
		// later to begin the counting.
		Tweener.removeTweens(inner);
		Tweener.addTween(inner, Tweener.Hash(
				"y", inner.y,
				"alpha", 1,
				"time", 0.75f,
				"transition", Tweener.TransitionType.easeOutBack,
				"delay", 0)).OnComplete(delegate() {
			if (!alreadyOpen) {
				Invoke("onActivateTransitionComplete", 0.1f);
			}
		});
		
		inner.y = UnityEngine.Screen.height + mcl.localScreenSize.y;
		inner.alpha = 1;

		screen.visible = true;
		
		// Button labels were just replaced by the win or loss text, so they are refit to the
		// buttons.
		ButtonUtils.autoFitButtonText(cashin_btn, new UnityEngine.Vector2(0, -6), 0.1f);
		ButtonUtils.autoFitButtonText(gamble_btn, new UnityEngine.Vector2(0, -6), 0.1f);
		
		// The coin total stays hidden until a cash-in path or the store reveal turns it on.
		coins_container.visible = coins_container_visible = false;
		Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", "LevelEndScreen", "levelId", m_LevelInfo.uniqueLevelId));
		
		// Input stays off for the whole reveal. slideShowButons re-enables it.
		if (interactionManager != null) {
			interactionManager.enabled = false;
		}
		
		// onClose removes this listener, so each open and close pair leaves at most one
		// subscription.
		CongaUIController.instance.eventDispatcher.addEventListener(PlayerCoinsChangeEvent.PLAYER_COINS_CHANGE_EVENT, onCoinsChange);
	}

	/// <summary>
	/// Slides inner back below the screen and fades it out. The screen is only hidden once that
	/// tween completes, so the slide-out stays visible.
	/// </summary>
	public override void onClose() {
		localFadeOut();
		
		Tweener.removeTweens(inner);
		Tweener.addTween(inner, Tweener.Hash(
			"y", UnityEngine.Screen.height + mcl.localScreenSize.y,
			"alpha", 0,
			"time", 0.5f,
			"transition", Tweener.TransitionType.easeOutBack,
			"delay", 0)).OnComplete(delegate() {
				this.screen.visible = false;
		});
		
		CongaUIController.instance.eventDispatcher.removeEventListener(PlayerCoinsChangeEvent.PLAYER_COINS_CHANGE_EVENT, onCoinsChange);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_PANEL_SLIDE_OUT);
	}

	private void onFacebookShareLevel(CEvent e) {
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_CLICK1);
	}

	private void onTwitterShareLevel(CEvent e) {
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
	}

	/// <summary>
	/// Both guards reject presses during a transition or after any exit choice. OnCashin(true) then
	/// routes all coins into gambleTotalCoins.
	/// </summary>
	private void onGamble(CEvent e) {
		if (m_Tweening) {
			return;
		}
		if (m_Done == true) {
			return;
		}
		m_Done = true;
		StartCoroutine(OnCashin(true));
		GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_GAMBLE_BTN_CLICK1);
	}

	/// <summary>
	/// Same guards as onGamble. OnCashin(false) adds the coins straight to the player's progress.
	/// </summary>
	private void onCashIn(CEvent e) {
		if (m_Tweening) {
			return;
		}
		if (m_Done == true) {
			return;
		}
		m_Done = true;
		StartCoroutine(OnCashin(false));
		GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_CASHIN_BTN_CLICK1);
	}

	/// <summary>
	/// Used as the failure EXIT button. OnSurvivalCashinConfirm(false) pays the stash and then
	/// loads the map menu.
	/// </summary>
	private void onBackToMap(CEvent e) {
		if (m_Tweening) {
			return;
		}
		m_Tweening = true;
		if (m_Done == true) {
			return;
		}
		m_Done = true;
		StartCoroutine(OnSurvivalCashinConfirm(false));
		GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_CASHIN_BTN_CLICK1);
	}
	
	/// <summary>
	/// Used as the failure RETRY or REPLAY button. OnSurvivalCashinConfirm(true) pays the stash,
	/// counts the retry and replays the level.
	/// </summary>
	private void onRetry(CEvent e) {
		if (m_Tweening) {
			return;
		}
		m_Tweening = true;
		if (m_Done == true) {
			return;
		}
		m_Done = true;
		StartCoroutine(OnSurvivalCashinConfirm(true));
		GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_CASHIN_BTN_CLICK1);
	}
	
	/// <summary>
	/// Fades all three fail marks whether or not they were shown. Hidden ones stay invisible.
	/// </summary>
	private void hideFail() {
		Tweener.addTween(fail_1, Tweener.Hash("alpha", 0, "time", 0.75f));
		Tweener.addTween(fail_2, Tweener.Hash("alpha", 0, "time", 0.75f));
		Tweener.addTween(fail_3, Tweener.Hash("alpha", 0, "time", 0.75f));
	}

	/// <summary>
	/// Collects the end-of-level coins. Zombie coins are counted for non-survival levels, then the
	/// stash reward is added, then the next level is unlocked through cashInDone or gambleInDone.
	/// </summary>
	IEnumerator OnCashin(bool isGamble) {
		
		hideFail();
		
		// The coins display's origin is converted to global coordinates and then into inner's
		// space, because the flying counters and the stash container are children of inner.
		Vector2 playerCoinsPos = coins_container.localToGlobal(new Vector2(0, 0));
		Vector2 localCoinsPos = inner.globalToLocal(playerCoinsPos);

		// On a gamble, flying coins head to the gamble button instead of the coin total.
		if (isGamble) {
			localCoinsPos = new Vector2(gamble_btn.x, gamble_btn.y);
		}

		float toSlide;
		TweenerObj t;
		
		// Only a cash-in waits for the lid to move to the zombies marker. A gamble starts flying
		// coins at once.
		if (!isGamble) {
			toSlide = getMarkerY("zombies_mk");
			t = slideLidTo(toSlide);
			yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		}
		
		if (!coins_container.visible) {
			coins_container.visible = coins_container_visible = true;
			coins_container.alpha = 0;
			Tweener.addTween(coins_container, Tweener.Hash("alpha", 1, "time", 0.5f));
			onCoinsChange();
		}

		// The spawn interval is 5 s divided by the count, clamped to 0.2 s. With 10 zombies 0.5 s
		// becomes 0.2 s, and with 50 it stays 0.1 s. With 0 zombies the float division gives
		// infinity, which clamps to 0.2, but the loop never runs.
		if (!m_LevelInfo.isSurvival) {
			int itemCnt = m_LevelStats.lengthAtEnd;
			float maxTweenTime = 5f;        // 5 seconds max
			float maxTweenInterval = 0.2f;
			
			float tweenTime = maxTweenTime / itemCnt;
			if (tweenTime > maxTweenInterval) {
				tweenTime = maxTweenInterval;
			}
			int coinsIndex = 1;
			int coinsPerZombie = GameConstants.completeZombieCoinsPerZombie;
			
			TextField item_cnt = zombiecnt_container.getChildByName<TextField>("item_cnt");
			// Counts down from itemCnt, so the counter text shows how many zombies are still to be
			// converted.
			for (int i = itemCnt; i > 0; --i) {
				coinsIndex++;
				int coinsAmt = coinsPerZombie;

				item_cnt.text = i.ToString();

				MovieClip mc = new MovieClip(GameConstants.LEVEL_END_ZOMBIECOINSCOUNTER_MC);
				inner.addChild(mc);
				mc.x = zombiecnt_container.x;
				mc.y = zombiecnt_container.y;

				TextField inner_item_cnt = mc.getChildByName<TextField>("item_cnt");
				inner_item_cnt.text = "+" + coinsAmt;

				mc.alpha = 1;
				t = Tweener.addTween(mc, Tweener.Hash(
					"alpha", 0f,
					"x", localCoinsPos.x,
					"y", localCoinsPos.y,
					"scaleX", 0.5f,
					"scaleY", 0.5f,
					"time", 1f,
					"transition", Tweener.TransitionType.easeInCubic));

				// Each counter's coins are added only when its flight lands, and the clip is
				// removed then. This staggers the credits; the wait below does not wait for the
				// flight.
				t.OnCompleteWithTarget(delegate(DisplayObject target) {
					incCoins(coinsAmt, isGamble);
					inner.removeChild(target);
				});
				GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_COUNT_COINS1);

				yield return new WaitForSeconds(tweenTime);
				
			}
		}
		Tweener.addTween(zombiecnt_container, Tweener.Hash("alpha", 0, "time", 0.5f));


		if (!isGamble) {
			toSlide = getMarkerY("stash_mk");
			t = slideLidTo(toSlide);
			yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		}

		else {
			yield return new WaitForSeconds(0.5f);
		}

		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_IN1);

		// The stash container flies to the same target and fades out. Its reward is credited only
		// after waitTweenComplete returns, so the total updates as it arrives.
		t = Tweener.addTween(stash_container, Tweener.Hash(
			"alpha", 0f,
			"x", localCoinsPos.x,
			"y", localCoinsPos.y,
			"scaleX", 0.5f,
			"scaleY", 0.5f,
			"time", 1f,
			"transition", Tweener.TransitionType.easeOutQuad));
		
		t.OnComplete(delegate() {
			GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_COUNT_COINS_DONE1);
		});

		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));

		incCoins(stashCoinsReward, isGamble);

		// The lid returns to its authored y. This tween is not awaited; the one-second wait below
		// covers it before the level transition.
		t = slideLidTo(MovieClipLayoutUtils.getSrcY(lid_container));

		yield return new WaitForSeconds(1);
		
		if (isGamble) {
			gambleInDone();
		}
		else {
			cashInDone();
		}
	}
	
	/// <summary>
	/// The failure-path version of OnCashin. There are no per-zombie coins, and isGamble is fixed
	/// to false, so the lid slides at each step and the stash reward goes straight into the
	/// player's coins.
	/// </summary>
	IEnumerator OnSurvivalCashinConfirm(bool isRetry) {

		bool isGamble = false;

		hideFail();
		
		Vector2 playerCoinsPos = coins_container.localToGlobal(new Vector2(0, 0));
		Vector2 localCoinsPos = inner.globalToLocal(playerCoinsPos);

		if (isGamble) {
			localCoinsPos = new Vector2(gamble_btn.x, gamble_btn.y);
		}

		float toSlide;
		TweenerObj t;
		
		if (!isGamble) {
			toSlide = getMarkerY("zombies_mk");
			t = slideLidTo(toSlide);
			yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		}
		
		if (!coins_container.visible) {
			coins_container.visible = coins_container_visible = true;
			coins_container.alpha = 0;
			Tweener.addTween(coins_container, Tweener.Hash("alpha", 1, "time", 0.5f));
			onCoinsChange();
		}
		
		Tweener.addTween(zombiecnt_container, Tweener.Hash("alpha", 0, "time", 0.5f));
		
		if (!isGamble) {
			toSlide = getMarkerY("stash_mk");
			t = slideLidTo(toSlide);
			yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		}
		else {
			yield return new WaitForSeconds(0.5f);
		}

		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_IN1);

		t = Tweener.addTween(stash_container, Tweener.Hash(
			"alpha", 0f,
			"x", localCoinsPos.x,
			"y", localCoinsPos.y,
			"scaleX", 0.5f,
			"scaleY", 0.5f,
			"time", 1f,
			"transition", Tweener.TransitionType.easeOutQuad));
		
		t.OnComplete(delegate() {
			GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_COUNT_COINS_DONE1);
		});
		
		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		
		incCoins(stashCoinsReward, isGamble);
		
		t = slideLidTo(MovieClipLayoutUtils.getSrcY(lid_container));
		
		yield return new WaitForSeconds(1);

		// A retry increments lastLevelRetries before replaying, using the HUD's custom map info
		// for custom levels. Exiting shows the loading screen and loads the menu with the "map"
		// layout.
		if (isRetry) {
			m_LevelStats.lastLevelRetries++;
			CongaUIController.instance.playMapLevel(this.m_LevelInfo, HUD.instance.m_CustomMapLevelInfo);
		}
		else {
			// Set again so that no result button responds while the loading screen runs.
			this.m_Tweening = true;
			MenuOptionsVO info = new MenuOptionsVO("map");
			LoadingScreenComponent.instance.showLevelLoading().OnComplete(delegate() {
				CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, info);
			});
		}
	}

	/// <summary>
	/// Unlocks the next level and saves. After the loading screen it broadcasts a coin change, then
	/// loads the credits after the last level or the map menu otherwise.
	/// </summary>
	void cashInDone() {

		MapLevelInfoVO info = HUD.instance.m_LevelInfo;

		m_LevelInfo.unlockNextLevel(true);
		GameConfigComponent.instance.playerProgress.saveToPrefs();

		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		playerProgress.lastCompletedLevel = info.uniqueLevelId;

		LoadingScreenComponent.instance.showLevelLoading().OnComplete(delegate() {

			// fire event so HUD has a chance to update displays
			CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerCoinsChangeEvent());


			if (this.m_LevelInfo.isLastLevel) {
				CoreApplication.instance.loadLevel(GameConstants.CREDITS_LEVEL, null);
			} else {
				MenuOptionsVO layoutOptions = new MenuOptionsVO("map");
				CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, layoutOptions);
			}
		});
	}

	/// <summary>
	/// Same unlock and save as cashInDone, but it loads the gamble level, passing the banked
	/// gambleTotalCoins and whether this was the last level.
	/// </summary>
	void gambleInDone() {

		MapLevelInfoVO info = HUD.instance.m_LevelInfo;

		m_LevelInfo.unlockNextLevel(true);
		GameConfigComponent.instance.playerProgress.saveToPrefs();

		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		playerProgress.lastCompletedLevel = info.uniqueLevelId;

		LoadingScreenComponent.instance.showLevelLoading().OnComplete(delegate() {

			// fire event so HUD has a chance to update displays
			CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerCoinsChangeEvent());

			MenuOptionsVO layoutOptions = new MenuOptionsVO("map");
			layoutOptions.gambleReward = gambleTotalCoins;
			layoutOptions.isGameEnd = m_LevelInfo.isLastLevel;
			CoreApplication.instance.loadLevel(GameConstants.LEVEL_GAMBLE, layoutOptions);
		});
	}

	/// <summary>
	/// On a gamble, coins only accumulate in gambleTotalCoins. Otherwise they go into player
	/// progress and the display is refreshed, so incCoins(0, false) just bounces and refreshes it.
	/// </summary>
	void incCoins(int amt, bool isGamble) {

		if (isGamble) {
			gambleTotalCoins += amt;
		}
		else {
			ButtonUtils.bounceAnim(coins_container);
			
			PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
			playerProgress.coins += amt;
			onCoinsChange();
		}
	}
	
	/// <summary>
	/// Reads the total from player progress instead of a local count, so it is correct after
	/// external changes such as store purchases. "#,##0" groups thousands, for example 12345
	/// becomes "12,345".
	/// </summary>
	void onCoinsChange(CEvent e = null) {
		ButtonUtils.bounceAnim(coins_container);

		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		TextField coins_txt = coins_container.getChildByName<TextField>("coins_txt");
		coins_txt.text = playerProgress.coins.ToString("#,##0");

		ButtonUtils.autoFitTextField(coins_txt, new UnityEngine.Vector2(0, -6), 0.1f);
	}


	/// <summary>
	/// Must run before onActive. It resets the lid and hands to their authored y, shows lid frame 2
	/// with the mission base hidden, and records the play in level progress.
	/// </summary>
	public void setLevelInfoWithStats(MapLevelInfoVO levelInfo, LevelStatsVO levelStats) {
		m_LevelInfo = levelInfo;
		m_LevelStats = levelStats;

		LevelProgressVO levelProgress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(m_LevelInfo.uniqueLevelId, false);

		lid_container.y = MovieClipLayoutUtils.getSrcY(lid_container);
		hand_left.y = MovieClipLayoutUtils.getSrcY(hand_left);
		hand_right.y = MovieClipLayoutUtils.getSrcY(hand_right);
		
		lid_container.gotoAndStop(2);


		MovieClip lid_mission_base = lid_container.getChildByName<MovieClip>("mission_base");
		lid_mission_base.visible = false;
		lid_mission_base.alpha = 0;
		
		TextField title_txt = inner.getChildByName<TextField>("title_txt");
		title_txt.text = "" + levelInfo.displayName; // allows us to use custom name
		ButtonUtils.autoFitTextField(title_txt, new UnityEngine.Vector2(0, 0), 0.1f);

		// The count is incremented on every call, win or lose, and saved together with the play
		// time.
		levelProgress.completedCount++;

		levelProgress.lastPlayTime = NetUtils.time();
		GameConfigComponent.instance.playerProgress.saveToPrefs();
	}
	/// <summary>
	/// Moves the lid to a marker y in 0.7 s. Both hands follow at fixed offsets below it, 66 and 48
	/// units, finishing 0.02 s and 0.01 s earlier. Callers wait on the returned lid tween only.
	/// </summary>
	TweenerObj slideLidTo(float toSlideY) {
		
		Tweener.TransitionType transitionType = Tweener.TransitionType.easeInSine;
		float speed = 0.7f;

		TweenerObj t = Tweener.addTween(lid_container, Tweener.Hash(
			"y", toSlideY,
			"transition", transitionType,
			"time", speed));

		float handLeftOffset = 66;
		float handRightOffset = 48;

		Tweener.addTween(hand_left, Tweener.Hash(
			"y", toSlideY + handLeftOffset,
			"transition", transitionType,
			"time", speed - 0.02f));

		Tweener.addTween(hand_right, Tweener.Hash(
			"y", toSlideY + handRightOffset,
			"transition", transitionType,
			"time", speed - 0.01f));

		GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_PANEL_SLIDE1);

		return t;

	}

	/// <summary>
	/// Marker clips are named children of inner, and their y values set each lid stop. The result
	/// is the marker's current y in inner's space.
	/// </summary>
	float getMarkerY(string name) {
		return inner.getChildByName<MovieClip>(name).y;
	}


	/// <summary>
	/// This method is called by name through Invoke in onActiveImpl, so renaming it breaks that
	/// call silently.
	/// </summary>
	void onActivateTransitionComplete() {
		StartCoroutine(slideShowLevelName());
	}


	/// <summary>
	/// The first counting step. After the lid reaches the level name marker it counts completed
	/// missions whose rewards are unprocessed. Mission awards run if there are any; otherwise the
	/// chain goes straight to the collections count.
	/// </summary>
	IEnumerator slideShowLevelName() {
		float toSlide = getMarkerY("levelname_mk");
		TweenerObj t = slideLidTo(toSlide);
		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		
		int completeCnt = 0;
		List<MissionStateVO> missionStates = GameConfigComponent.instance.playerProgress.getAllActiveMissionsForLevel(m_LevelInfo.uniqueLevelId);
		for (int i = 0; i < missionStates.Count; ++i) {
			MissionStateVO missionState = missionStates[i];
			if (!missionState.completed) {
				continue;
			}
			if (missionState.processedReward) {
				continue;
			}
			completeCnt++;
		}
		
		// The first of three fail marks, shown at each counting stage of a failed non-survival
		// level.
		if (!m_LevelStats.primaryMissionCompleted && !this.m_LevelInfo.isSurvival) {
			showFailX(fail_1);
		}

		if (completeCnt > 0) {
			StartCoroutine(showMissionCompletion());
		}
		else {
			StartCoroutine(slideCountCollections());
		}
	}
	
	
	/// <summary>
	/// The mark starts transparent at 1.5 scale and tweens to the layout scale and full alpha, so
	/// it appears to slam in from larger.
	/// </summary>
	void showFailX(MovieClip failMc) {
		failMc.visible = true;
		failMc.alpha = 0;

		float startScaleX;
		float startScaleY;
		float failHitScale = 1.5f;
		failMc.scaleX = failMc.scaleY = failHitScale;
		startScaleX = MovieClipLayoutUtils.getScaleX(failMc);
		startScaleY = MovieClipLayoutUtils.getScaleY(failMc);

		Tweener.addTween(failMc, Tweener.Hash(
			"alpha", 1,
			"scaleX", startScaleX,
			"scaleY", startScaleY));

		GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NOT_READY_1);
	}


	/// <summary>
	/// Switches the lid to frame 1, fades in mission rows m0, m1 and so on, and awards each
	/// unclaimed mission's stars. Level-ups are handled between awards, then the chain hands off to
	/// slideCountCollections.
	/// </summary>
	IEnumerator showMissionCompletion() {
		Debug.Log("showMissionCompletion");

		if (lid_container.currentFrame != 1) {
			lid_container.gotoAndStop(1);
		}

		MovieClip mission_base = lid_container.getChildByName<MovieClip>("mission_base");
		mission_base.visible = true;
		mission_base.alpha = 0;
		
		// hide the all the mission rows
		for (int i = 0; i < 8; ++i) {
			MovieClip missionRow = lid_container.getChildByName<MovieClip>("m" + i);
			if (missionRow == null) {
				break;
			}
			missionRow.visible = false;
			missionRow.alpha = 0;
		}

		MovieClip missions_txt = lid_container.getChildByName<MovieClip>("missions_txt");
		missions_txt.visible = true;
		missions_txt.alpha = 0;

		TweenerObj t;

		Tweener.addTween(missions_txt, Tweener.Hash("alpha", 1, "time", 0.5f));
		t = Tweener.addTween(mission_base, Tweener.Hash(
			"alpha", 1,
			"time", 0.5f));
		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));

		LevelProgressVO levelProgress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(m_LevelInfo.uniqueLevelId, false);
		
		int mId = 0;
		
		List<MissionStateVO> missionStates = GameConfigComponent.instance.playerProgress.getAllActiveMissionsForLevel(m_LevelInfo.uniqueLevelId);
		for (int i = 0; i < missionStates.Count; ++i) {
			MissionStateVO missionState = missionStates[i];
			if (!missionState.completed) {
				continue;
			}
			if (missionState.processedReward) {
				continue;
			}
			// processedReward is set before the primary-mission skip, so a skipped mission is also
			// excluded from later counts in slideShowLevelName.
			missionState.processedReward = true;

			// Skip already completed missions (part of previous run)
			if (missionState.getMissionEntry().isPrimary && missionState.count > 1) {
				Debug.Log("Skipping already complete mission: " + missionState.getMissionEntry().name);
				continue;
			}

			Debug.Log("Begin reward: missionStates[ " + i + "] " +  missionState.getMissionEntry().name + ", " + missionState.completed);

			// mId advances only for missions that get a row, so rows fill in order with no gaps. A
			// mission beyond the last row ends the awards.
			MovieClip missionContainer = lid_container.getChildByName<MovieClip>("m" + mId);
			if (missionContainer == null) {
				Debug.LogError("Failed to find mission row: m" + mId);
				break;
			}
			missionContainer.visible = true;
			missionContainer.alpha = 0;
					
			// doMissionRow fills the row and stores its star container in userData, which is read
			// back here.
			yield return StartCoroutine(doMissionRow(missionContainer, missionState));

			HorizontalItemContainer star_container = missionContainer.userData as HorizontalItemContainer;
			if (star_container == null) {
				Debug.LogWarning("Failed to get star_container for mission");
				break;
			}

			// Each star bursts to 3x scale while fading, one every 0.15 s.
			for (int j = 0; j < star_container.totalItems; ++j) {
				MovieClip star = star_container.getItem(j);
					
				Tweener.addTween(star, Tweener.Hash(
					"scaleX", 3,
					"scaleY", 3,
					"alpha", 0,
					"time", 0.6f));

				GameSoundManager.instance.playSfx(SfxConstants.SFX_MISSION_STAR_AWARD1);
				yield return new WaitForSeconds(0.15f);
			}
			//  do stars & xp for this mission
			PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
			int starsToReward = missionState.getMissionEntry().rewardStars;
			// Caps the award loop at 1024 passes, so the coroutine cannot spin forever if progress
			// never changes.
			int maxIter = 1024;
			while (starsToReward > 0) {
				maxIter--;
				if (maxIter <= 0) {
					Debug.LogError("!maxIter");
					break;
				}

				// Example: requirement 5, progress 3, 4 stars to give. 3 + 4 >= 5 means a level-up
				// is needed, so only 2 stars are added. The player then levels up, and the next
				// pass re-reads the level and awards the remaining 2.
				int levelTotalStars = 5; // getPlayerLevel might be null, avoid crash
				LevelUpVO playerLevelInfo = playerProgress.getPlayerLevel();
				if (playerLevelInfo != null) {
					levelTotalStars = playerLevelInfo.xpRequired;
				}

				bool requiresLevelUp = playerProgress.xpStarProgress + starsToReward >= levelTotalStars;
				int doRewardStars = starsToReward;
				if (requiresLevelUp) {
					doRewardStars = levelTotalStars - playerProgress.xpStarProgress;
				}

				if (doRewardStars > 0) {
					yield return StartCoroutine(showLevelAddStars(doRewardStars));
				}

				Debug.Log("playerProgress.xpStarProgress[" + playerProgress.xpStarProgress + "] >= levelTotalStars[" + levelTotalStars + "]=" +
				          (playerProgress.xpStarProgress >= levelTotalStars));
				// At the max level the loop breaks, and any stars still unawarded are dropped.
				if (playerProgress.xpStarProgress >= levelTotalStars) {
					if (playerLevelInfo == LevelUpService.instance.getMaxLevel()) {
						Debug.Log("Max level reached");
						break;
					}

					// Do level up animation 
					yield return StartCoroutine(showLevelUp());
					Debug.Log("Player Leveled up: " + playerProgress.xpStarProgress);
				}
				
				Debug.Log("doRewardStars= " + doRewardStars + ", starsToReward=" + starsToReward + ", levelTotalStars=" + levelTotalStars);
				// Zero means the current level had no free slots, so the remaining stars are
				// discarded to end the loop.
				if (doRewardStars == 0) {
					Debug.Log("max level, offsetting all");
					starsToReward = 0;
				}
				else if (doRewardStars > 0) {
					starsToReward -= doRewardStars;
				}
			}
			// do next item

			++mId;
		}

		yield return new WaitForSeconds(1);

		// fade out mission rows
		for (int i = 0; i < 8; ++i) {
			MovieClip missionRow = lid_container.getChildByName<MovieClip>("m" + i);
			if (missionRow == null) {
				break;
			}
			// fade mission row out
			Tweener.addTween(missionRow, Tweener.Hash(
				"alpha", 0,
				"time", 0.5f));
		}
		
		// Refreshes and bounces the coin display without changing the total.
		incCoins(0, false);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_MISSION_DONE1);

		t = ButtonUtils.bounceAnim(missions_txt);
		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		
		Tweener.addTween(missions_txt, Tweener.Hash("alpha", 0, "time", 0.5f));
		t = Tweener.addTween(mission_base, Tweener.Hash(
			"alpha", 0,
			"time", 0.5f));
		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));

		missions_txt.visible = false;
		mission_base.visible = false;
		
		StartCoroutine(slideCountCollections());
	}

	/// <summary>
	/// The list holds one null entry per star, which only tells animateStageStarsToFreeSlots how
	/// many stars to fly. Progress is incremented after the player-level screen is dismissed and a
	/// further 0.71 s passes.
	/// </summary>
	public IEnumerator showLevelAddStars(int rewardStars) {
		Debug.Log("showLevelAddStars() " + rewardStars);
		// setup arrays
		PlayerLevelScreen levelScreen = CongaUIController.instance.showPlayerLevel(true);
		List<MovieClip> incomingStars = new List<MovieClip>();

		for (int i = 0; i < rewardStars; ++i) {
			incomingStars.Add(null);
		}

		yield return new WaitForSeconds(1);

		Debug.Log("start animateStageStarsToFreeSlots() ");
		yield return StartCoroutine(levelScreen.animateStageStarsToFreeSlots(incomingStars));
		Debug.Log("done animateStageStarsToFreeSlots() ");

		Debug.Log("Level star anim done!");

		// Polls every 0.1 s, so the coroutine resumes only after the player closes the screen.
		while (levelScreen.screenActive) {
			yield return new WaitForSeconds(0.1f);
		}

		// give a little delay after screen dismissed
		yield return new WaitForSeconds(0.71f);

		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		playerProgress.incLevelProgress(rewardStars);
	}

	/// <summary>
	/// Shows the level-up screen and resumes once it is dismissed, plus 0.8 s.
	/// </summary>
	public IEnumerator showLevelUp() {
		Debug.Log("showLevelUp() ");
		LevelUpScreen levelScreen = CongaUIController.instance.showLevelUp(true);

		while (levelScreen.screenActive) {
			yield return new WaitForSeconds(0.1f);
		}

		// give a little delay after screen dismissed
		yield return new WaitForSeconds(0.8f);
	}
	
	/// <summary>
	/// Fills a mission row: description, one frame-2 star per reward star centred in a padded
	/// container, a fade-in, then a strike-through line revealed left to right.
	/// </summary>
	public IEnumerator doMissionRow(MovieClip missionContainer, MissionStateVO missionState) {
		if (missionContainer == null) {
			yield break;
		}

		// The star container is created once per row and cached in the row's userData, so later
		// calls reuse it.
		HorizontalItemContainer star_container = missionContainer.userData as HorizontalItemContainer;
		if (star_container == null) {
			star_container = new HorizontalItemContainer(missionContainer.getChildByName<MovieClip>("star_container"));
			star_container.padding = 15;
			missionContainer.userData = star_container;
		}
		
		TextField txt = missionContainer.getChildByName<TextField>("txt");
		if (txt == null) {
			yield break;
		}
		if (missionState == null) {
			txt.text = "";
			yield break;
		}
		MissionEntryVO missionEntry = missionState.getMissionEntry();

		// The text's original bounds are cached on first use only.
		if (txt.userData == null) {
			txt.userData = txt.getBounds(txt.parent).rect;
		}

		txt.text = "" + MissionBehaviour.formatMissionDesc(missionEntry, missionState);

		// Stars are cleared before adding, so a row reused for a different mission shows only that
		// mission's reward count.
		star_container.clear();
		
		for (int i = 0; i < missionEntry.rewardStars; ++i) {
			MovieClip star = star_container.addItem();
			star.gotoAndStop(2);
		}
		star_container.layoutCenter();
		
		MovieClip line = missionContainer.getChildByName<MovieClip>("line");
		if (line != null) {
			line.visible = false;
		}
		
		yield return StartCoroutine(TweenerUtils.waitTweenComplete(Tweener.addTween(missionContainer, Tweener.Hash(
			"alpha", 1,
			"time", 0.5f))));
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MISSION_STRIKE_OUT1);
		float t = 0;
		// The line's clip width grows from 0 to about 545 units over about one second. A click or
		// touch sets t to 1, ending the reveal on the next check.
		while (t <= 1) {
			t += Time.deltaTime;
			line.visible = true;
			line.clipRect = new Rect(0, 0, t * 545, 1000);
			yield return new WaitForEndOfFrame();
		
			if (Input.GetMouseButtonDown(0) || Input.touchCount > 0) {
				t = 1;
			}
		}
		
	}
	
	
	/// <summary>
	/// Lid to stash marker. The collected pickups scroll through a clipped strip while
	/// stashCoinsReward is totalled. On a failure tweenSpeed 0.25 makes fades four times faster and
	/// each item waits only 0.001 s.
	/// </summary>
	private IEnumerator slideCountCollections() {
		float toSlide = getMarkerY("stash_mk");
		TweenerObj t = slideLidTo(toSlide);
		float tweenSpeed = 1;
		if (!m_LevelStats.primaryMissionCompleted) {
			tweenSpeed = 0.25f;
		}

		MovieClip mission_base = lid_container.getChildByName<MovieClip>("mission_base");
		mission_base.alpha = 0;
		mission_base.visible = true;
		Tweener.addTween(mission_base, Tweener.Hash(
			"alpha", 1,
			"time", 0.5f * tweenSpeed));
		
		stash_container.x = MovieClipLayoutUtils.getSrcX(stash_container);
		stash_container.y = getMarkerY("stash_counter_mk");
		stash_container.visible = true;
		stash_container.alpha = 0;

		// After the mission awards the lid is still on frame 1, so it returns to frame 2 and the
		// mission base restarts its fade from transparent.
		if (lid_container.currentFrame != 2) {
			// Need to reset back to un-missions
			lid_container.gotoAndStop(2);
			mission_base.alpha = 0;
		}

		Tweener.addTween(stash_container, Tweener.Hash(
			"alpha", 1,
			"time", 1f * tweenSpeed,
			"transition", Tweener.TransitionType.linear));
		
		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		
		TextField item_cnt = stash_container.getChildByName<TextField>("item_cnt");

		
		MovieClip item_container_clip = inner.getChildByName<MovieClip>("stash_clip");

		
		float itemStartX = item_container_clip.x;
		// Items are vertically centred in the stash clip's area.
		float itemStartY = item_container_clip.y + item_container_clip.srcHeight / 2;
		
		// Need a sub-container so we have access to full and empty scroll sides for mask
		DisplayObjectContainer scrollItemContainer = new DisplayObjectContainer();
		inner.addChild(scrollItemContainer);
		
		// All animated items will be contained by mask rect
		scrollItemContainer.clipRect = new Rect(item_container_clip.x, item_container_clip.y, item_container_clip.width, item_container_clip.height);
		
		// A null pickup array counts as zero items.
		int itemCnt = 0;
		if (m_LevelStats.pickupsCollected != null) {
			itemCnt = m_LevelStats.pickupsCollected.Length;
		}
		
		float maxTweenTime = 5; // 5 sec
		int itemsPerPage = 5;
		float itemWidth = 128;        // world width
		float maxTweenInterval = 0.1f;

		// Example: 20 items give 5/20 = 0.25 s, clamped to 0.1 s, while 100 items give 0.05 s.
		// Zero items give infinity, clamped to 0.1 s, and the loop does not run.
		float tweenTime = maxTweenTime / itemCnt;
		if (tweenTime > maxTweenInterval) {
			tweenTime = maxTweenInterval;
		}

		if (!m_LevelStats.primaryMissionCompleted) {
			tweenTime = 0.001f;
		}

		// Reset on each run so the reward covers this level's pickups only.
		stashCoinsReward = 0;
		bool skipped = false;
		
		for (int i = 0; i < itemCnt; i++) {
			PickupItemEntryVO entry = StoreService.instance.getPickup(m_LevelStats.pickupsCollected[i]);
			// Unknown pickup ids are logged and add nothing to the reward.
			if (entry == null) {
				Debug.LogWarning("Failed to get pickup entry for '" + (m_LevelStats.pickupsCollected[i]) + "'");
				continue;
			}

			// Total up stash value
			stashCoinsReward += entry.coinsRewardValue;

			// No need to tween all items, show all if skipped
			if (skipped) {
				// After a skip, the remaining items are totalled without creating clips or
				// yielding, so the rest of the sum completes in the same frame.
				continue;
			}
			
			MovieClip itemMc = new MovieClip(entry.icon);
			scrollItemContainer.addChild(itemMc);
			itemMc.y = itemStartY;
			
			// Last 5 items are scrolled onto the empty side of screen
			if (i >= itemCnt - itemsPerPage) {
				// Example with 8 items: items 3 to 7 enter from the right and stop at 128-unit
				// steps from the clip's left edge. Items 0 to 2 slide past the left edge and
				// remove themselves.
				itemMc.x = itemStartX + item_container_clip.width + itemWidth;
				Tweener.addTween(itemMc, Tweener.Hash(
					"x", itemStartX,
					"time", 0.5f));
				itemStartX += itemWidth;
			}
			else {
				itemMc.x = item_container_clip.x + item_container_clip.width + itemWidth;
				Tweener.addTween(itemMc, Tweener.Hash(
					"x", item_container_clip.x - itemMc.width * 2,
					"time", 0.5f)).OnCompleteWithTarget(delegate(DisplayObject dispTarget) {
					dispTarget.parent.removeChild(dispTarget);
				});
			}

			itemMc.scaleX = GameConstants.LEVELEND_ITEM_ICON_SCALE * entry.levelEndCountScale;
			itemMc.scaleY = GameConstants.LEVELEND_ITEM_ICON_SCALE * entry.levelEndCountScale;
			item_cnt.text = stashCoinsReward.ToString("#,##0");

			// The refit only runs once the total exceeds 100 and needs more digits.
			if (stashCoinsReward > 100) {
				ButtonUtils.autoFitTextField(item_cnt, new UnityEngine.Vector2(0, -6), 0.1f);
			}
			
			if (!skipped) {
				GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_COUNT_COLLECTION1);
			}

			// One click or touch during the count switches to skipped mode for the rest of the
			// loop.
			if (Input.GetMouseButtonDown(0) || Input.touchCount > 0) {
				skipped = true;
			}

			if (skipped) {
				yield return null;
			}
			else {
				yield return new WaitForSeconds(tweenTime);
			}
		}
		
		// Total counter
		item_cnt.text = stashCoinsReward.ToString("#,##0");
		if (stashCoinsReward > 100) {
			ButtonUtils.autoFitTextField(item_cnt, new UnityEngine.Vector2(0, -6), 0.1f);
		}

		// The bounce still plays, but it is only awaited when the player did not skip.
		t = ButtonUtils.bounceAnim(stash_container);
		if (!skipped) {
			yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		}
		
		// The stash counter moves from its counter marker back to its authored y, where the
		// cash-in paths later fly it from.
		t = Tweener.addTween(stash_container, Tweener.Hash(
			"y", MovieClipLayoutUtils.getSrcY(stash_container),
			"time", 0.7f,
			"transition", Tweener.TransitionType.easeOutSine));

		GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_COUNT_COLLECTION_DONE1);

		// The strip fades and removes itself from inner, taking any items still parked in it.
		Tweener.addTween(scrollItemContainer, Tweener.Hash(
			"alpha", 0,
			"time", 0.5f)).OnComplete(delegate() {
			inner.removeChild(scrollItemContainer);
		});

		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));

		if (!m_LevelStats.primaryMissionCompleted && !this.m_LevelInfo.isSurvival) {
			showFailX(fail_2);
		}

		StartCoroutine(slideCountZombies());
	}
	
	/// <summary>
	/// Same scrolling count for lengthAtEnd, using random frozen zombie clips. Then it checks
	/// survival best scores, the store hint or app rating before moving on to the buttons.
	/// </summary>
	private IEnumerator slideCountZombies() {
		float toSlide = getMarkerY("zombies_mk");
		TweenerObj t = slideLidTo(toSlide);

		float tweenSpeed = 1;
		if (!m_LevelStats.primaryMissionCompleted) {
			tweenSpeed = 0.25f;
		}

		MovieClip mission_base = lid_container.getChildByName<MovieClip>("mission_base");
		mission_base.visible = true;
		if (lid_container.currentFrame != 2) {
			// Need to reset back to un-missions
			mission_base.alpha = 0;
			lid_container.gotoAndStop(2);
		}
		
		Tweener.addTween(mission_base, Tweener.Hash(
			"alpha", 1,
			"time", 0.5f * tweenSpeed));

		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));

		zombiecnt_container.x = MovieClipLayoutUtils.getSrcX(zombiecnt_container);
		zombiecnt_container.y = getMarkerY("zombies_counter_mk");
		zombiecnt_container.visible = true;
		zombiecnt_container.alpha = 0;
		
		Tweener.addTween(zombiecnt_container, Tweener.Hash(
			"alpha", 1,
			"time", 0.5f * tweenSpeed));

		TextField item_cnt = zombiecnt_container.getChildByName<TextField>("item_cnt");

		MovieClip zombie_clip = inner.getChildByName<MovieClip>("zombie_clip");

		float zombieStartX = zombie_clip.x;
		float zombieStartY = zombie_clip.y + zombie_clip.srcHeight / 2 - 100;
				
		// Need a sub-container so we have access to full and empty scroll sides for mask
		DisplayObjectContainer scrollItemContainer = new DisplayObjectContainer();
		inner.addChild(scrollItemContainer);

		// All animated items will be contained by mask rect
		scrollItemContainer.clipRect = new Rect(zombie_clip.x, zombie_clip.y, zombie_clip.width, zombie_clip.height);
		
		int itemCnt = m_LevelStats.lengthAtEnd;
		Debug.Log("lengthAtEnd=" + itemCnt);
		float maxTweenTime = 5; // 5 sec
		int itemsPerPage = 5;
		float itemWidth = 128;        // world width
		float maxTweenInterval = 0.1f;
		
		float tweenTime = maxTweenTime / itemCnt;
		if (tweenTime > maxTweenInterval) {
			tweenTime = maxTweenInterval;
		}

		if (!m_LevelStats.primaryMissionCompleted) {
			tweenTime = 0.001f;
		}

		bool skipped = false;

		for (int i = 0; i < itemCnt; i++) {
			
			// random zombie type
			string[] zombieTypes = new string[]{ "zombie1", "zombie2", "zombie3", "zombie4" };
			
			// Random.Range with int arguments excludes the max, so one of the four names is
			// picked.
			MovieClip zombieMc = new MovieClip("swf/Zombies.swf:" + zombieTypes[UnityEngine.Random.Range(0, zombieTypes.Length)]);
			
			// freeze on a single frame
			zombieMc.gotoAndStop(7);
			
			scrollItemContainer.addChild(zombieMc);
			zombieMc.y = zombieStartY;
			
			// Last 5 items are scrolled onto the empty side of screen
			if (i >= itemCnt - itemsPerPage) {
				zombieMc.x = zombieStartX + zombie_clip.width + itemWidth;
				
				Tweener.addTween(zombieMc, Tweener.Hash(
					"x", zombieStartX,
					"time", 0.5f));
				
				zombieStartX += itemWidth;
			}
			else {
				zombieMc.x = zombie_clip.x + zombie_clip.width + itemWidth;
				
				Tweener.addTween(zombieMc, Tweener.Hash(
					"x", zombie_clip.x - zombieMc.width * 2,
					"time", 0.5f)).OnCompleteWithTarget(delegate(DisplayObject dispTarget) {
					dispTarget.parent.removeChild(dispTarget);
				});
			}
		
			zombieMc.scaleX = 2;
			zombieMc.scaleY = 2;
			// The counter shows the running number; a click or touch breaks out early.
			item_cnt.text = (i + 1).ToString();

			if (i + 1 > 100) {
				ButtonUtils.autoFitTextField(item_cnt, new UnityEngine.Vector2(0, -6), 0.1f);
			}
			GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_COUNT_ZOMBIES1);

			if (Input.GetMouseButtonDown(0) || Input.touchCount > 0) {
				break;
			}

			yield return new WaitForSeconds(tweenTime);
		}
		
		
		// Total counter
		item_cnt.text = itemCnt.ToString();

		if (itemCnt > 100) {
			ButtonUtils.autoFitTextField(item_cnt, new UnityEngine.Vector2(0, -6), 0.1f);
		}
		
		if (!skipped) {
			yield return new WaitForSeconds(0.1f);
		}



		LevelProgressVO levelProgress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(m_LevelInfo.uniqueLevelId, false);
		// Check for new best in survival mode
 		if (m_LevelInfo.isSurvival && m_LevelStats.lengthAtEnd > 1 && m_LevelStats.lengthAtEnd > levelProgress.LastLevelStats.maxLengthLastBest) {
			levelProgress.LastLevelStats.maxLengthLastBest = m_LevelStats.lengthAtEnd;
			NewBestScoreScreen newBest = CongaUIController.instance.showNewBestScoreScreen(m_LevelStats.lengthAtEnd);
			
			while (newBest.screenActive) {
				yield return new WaitForSeconds(0.1f);
			}
			
			// give a little delay after screen dismissed
			yield return new WaitForSeconds(0.8f);
		} else if (!m_LevelStats.primaryMissionCompleted) {
			// Failed levels flagged for it get the one-time store hint. A successful non-best run
			// instead notifies app rating when supported and enabled.
			if (m_LevelInfo.showDeathStoreHint) {
				showStoreHint();
			}
		} else if (PumpkinAppRating.isAppRatingSupported && GameConfigVO.instance.enableAppRatingLevelEndSuccess) {
			PumpkinAppRating.instance.notifyDidSignificantEvent(true);
		}
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_COUNT_ZOMBIES_DONE1);

		t = ButtonUtils.bounceAnim(zombiecnt_container);
		if (!skipped) {
			yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		}
		t = Tweener.addTween(zombiecnt_container, Tweener.Hash(
			"y", MovieClipLayoutUtils.getSrcY(zombiecnt_container),
			"time", 0.7f,
			"transition", Tweener.TransitionType.easeOutSine));
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_ENDLEVEL_COUNT_ZOMBIES_DONE1);

		Tweener.addTween(scrollItemContainer, Tweener.Hash(
			"alpha", 0,
			"time", 0.5f)).OnComplete(delegate() {
			inner.removeChild(scrollItemContainer);
		});

		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		
		if (!m_LevelStats.primaryMissionCompleted && !this.m_LevelInfo.isSurvival) {
			showFailX(fail_3);
		}
		
		StartCoroutine(slideShowButons());
	}

	
	/// <summary>
	/// The last step: the lid moves to the buttons marker, input and default confirm return, and
	/// alreadyOpen is set so a reactivation skips the reveal. The shop and coin total appear when
	/// the store is enabled.
	/// </summary>
	private IEnumerator slideShowButons() {
		Debug.Log("slideShowButons");
		float toSlide = getMarkerY("buttons_mk");
		TweenerObj t = slideLidTo(toSlide);

		MovieClip mission_base = lid_container.getChildByName<MovieClip>("mission_base");
		Tweener.addTween(mission_base, Tweener.Hash(
			"alpha", 0,
			"time", 0.5f));

		if (interactionManager != null) {
			interactionManager.enabled = true;
		}
		isDefaultConfirmButtonAvailable = true;
		alreadyOpen = true;
		
		if (GameConfigVO.instance.enableLevelEndStore && !shop_btn.visible) {
			shop_btn.visible = shop_btn_visible = true;
			shop_btn.alpha = 0;
			Tweener.addTween(shop_btn, Tweener.Hash("alpha", 1));
			
			if (!coins_container.visible) {
				coins_container.visible = coins_container_visible = true;
				coins_container.alpha = 0;
				Tweener.addTween(coins_container, Tweener.Hash("alpha", 1, "time", 0.5f));
				onCoinsChange();
			}
		}

		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		yield return new WaitForSeconds(1);
		
	}

	/// <summary>
	/// Blocked once an exit choice is made. e is null when the hint overlay opens the store. After
	/// the store closes, this screen is added back as a modal.
	/// </summary>
	private void onStore(CEvent e) {
		if (m_Done == true) {
			return;
		}

		if (e != null) {
			ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		}
		StoreScreen storeScreen = CongaUIController.instance.showStoreScreen(true);
		storeScreen.refreshUIState();

		GameSoundManager.instance.playSfx(SfxConstants.SFX_STORE_BTN_CLICK1);
		
		storeScreen.onCloseEvent = delegate(CongaUIScreen obj) {
			CongaUIController.instance.addModalScreen(this, false);
		};
	}

	/// <summary>
	/// Shows at most once per player, because the flag is saved before the overlay is built. Any
	/// earlier overlay is removed first.
	/// </summary>
	private void showStoreHint() {
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		if (playerProgress.shownTieredOfDynaimcLevelEndStoreHint) {
			return;
		}

		playerProgress.shownTieredOfDynaimcLevelEndStoreHint = true;
		playerProgress.saveToPrefs();

		if (overlayScreen != null && overlayScreen.parent != null) {
			overlayScreen.parent.removeChild(overlayScreen);
		}

		overlayScreen = new MovieClip(GameConstants.STORE_HINT_OVERLAY_MC);
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(overlayScreen);

		MovieClip bg = overlayScreen.getChildByName<MovieClip>("bg");
		// This local is the overlay's own inner clip, not the screen's inner field it hides.
		MovieClip inner = overlayScreen.getChildByName<MovieClip>("inner");
		MovieClip arrow = overlayScreen.getChildByName<MovieClip>("arrow");
		MovieClip mc = overlayScreen.getChildByName<MovieClip>("shop_btn");

		ButtonUtils.fadeIn(bg);
		ButtonUtils.dropIn(mcl, inner);
		ButtonUtils.fadeIn(arrow);
		ButtonUtils.fadeIn(mc);
		
		// Pressing STORE fades the overlay out over one second, removes it, then opens the store
		// as if the shop button were pressed.
		MovieClip shopButton = ScreenUtils.createButtonWithLabel(overlayScreen, "shop_btn", "STORE",
			delegate(CEvent e) {
				ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
				
				Tweener.removeTweens(overlayScreen);
				Tweener.addTween(overlayScreen, Tweener.Hash(
					"alpha", 0,
					"time", 1,
					"transition", Tweener.TransitionType.linear)).OnComplete(delegate() {
					if (overlayScreen != null && overlayScreen.parent != null) {
						overlayScreen.parent.removeChild(overlayScreen);
					}
					onStore(null);
				});
			}
		);
		
		// after some time, make it disappear!
		Tweener.addTween(overlayScreen, Tweener.Hash(
			"delay", 60,
			"alpha", 0,
			"time", 1,
			"transition", Tweener.TransitionType.linear)).OnComplete(delegate() {
			if (overlayScreen != null && overlayScreen.parent != null) {
				overlayScreen.parent.removeChild(overlayScreen);
			}
		});
	}
}
