/*
 * Drives the in-game pause overlay. Awake builds the clip tree once, wires the map, skip-tutorial,
 * back and share buttons, and leaves the screen hidden. When capture is enabled, onActive grabs
 * the current frame first and runs the entrance in onActiveImpl only after the capture completes,
 * placing the image in the polaroid. setLevelInfo stores the level that onQuit, the share handlers
 * and the rotation handler read, so it must run before they fire. onClose slides the panel out,
 * unpauses the HUD at the end and sets game speed and render quality back.
 */
using System.Collections.Generic;
using UnityEngine;
using pumpkin.swf;
using pumpkin.tweener;
using pumpkin.events;
using pumpkin.display;
using pumpkin.core.text;
using pumpkin.analytics;
using pumpkin.text;
using pumpkin.ui;

public class PauseScreen : CongaUIScreen
{
	MovieClip back_btn;
	MovieClip menu_btn;
	MovieClip menu_large_btn;
	MovieClip continue_btn;
	
	MapLevelInfoVO m_LevelInfo;	
	
	SoundControlsContainer sound_container;
	
	MovieClip fb_btn;
	MovieClip tw_btn;
	
	DisplayObjectContainer m_ScreenShotClip;
	Bitmap m_ScreenShotBmp;
	
	MovieClip title_mc;
	
	ScreenCaptureSession m_CaptureSession;
	CaptureResult m_CaptureResult;
	
	void Awake()
	{
		
		// Registering the linkage before the screen clip is created lets the sound_container
		// lookup below return a SoundControlsContainer.
		MovieClipPlayer.registerGlobalLinkage("SoundControlsContainer", typeof(SoundControlsContainer));
		
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		
		screen = new MovieClip(GameConstants.PAUSESCREEN_MC);
		screen.stopAll();
		
		
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);
		// A layout profile change reruns the MAP versus SKIP TUTORIAL choice through
		// onUpdateRotationUIState.
		screen.addEventListener("LayoutGUIProfileChange", onUpdateRotationUIState);
		
		inner = screen.getChildByName<MovieClip>("inner");
		mcl = screen.movieClipLayout;
		MovieClipLayoutUtils.cacheScreenOriginalProps(inner);
		
		menu_btn = screen.getChildByName<MovieClip>("menu_btn");
		menu_large_btn = screen.getChildByName<MovieClip>("menu_large_btn");
		sound_container = screen.getChildByName<SoundControlsContainer>("sound_container");
		
		back_btn = inner.getChildByName<MovieClip>("back_btn");
		continue_btn = inner.getChildByName<MovieClip>("continue_btn");
		
		fb_btn = inner.getChildByName<MovieClip>("fb_btn");
		tw_btn = inner.getChildByName<MovieClip>("tw_btn");

		title_mc = inner.getChildByName<MovieClip>("title_mc");
		
		ScreenUtils.createButtonWithLabel(back_btn, "X", onBack);
		ScreenUtils.createButtonWithLabel(menu_btn, "MAP", onQuit);
		ScreenUtils.createButtonWithLabel(menu_large_btn, "SKIP TUTORIAL", onQuit);
		ScreenUtils.createButtonWithLabel(continue_btn, "BACK TO GAME", onBack);
		
		ScreenUtils.createButton(fb_btn, onFacebookShareLevel);
		ScreenUtils.createButton(tw_btn, onTwitterShareLevel);
		
		ButtonUtils.autoFitButtonText(continue_btn, new Vector2(0.0f, -6f), 0.1f);
		ButtonUtils.autoFitButtonText(menu_btn, new Vector2(0.0f, -6f), 0.1f);
		ButtonUtils.autoFitButtonText(menu_large_btn, new Vector2(0.0f, -6f), 0.1f);
		
		// This stays hidden until setLevelInfo or a layout profile change selects it for the
		// tutorial level.
		menu_large_btn.visible = false;
		
		//NOTE workaround for 1px gap
		fb_btn.rotation -= 0.01f;
		
		// The screen stays hidden until onActiveImpl shows it.
		screen.visible = false;
	}
	

	
	public override void onActive ()
	{
		if (GameConfigVO.instance.pauseEnableScreehshot)
		{
			// With capture enabled, the entrance waits for the capture session to finish; an empty
			// frames array skips the polaroid image but still shows the screen.
			takeScreenshot().onComplete += delegate(CaptureResult capRes)
			{
				if (capRes.frames.Length > 0)
				{
					CongaUIController.instance.pauseScreenInstance.setScreenshot(capRes.frames[0]);
				}
				
				onActiveImpl();	
			};
			
		}
		else
		{
			onActiveImpl();
		}
		
		// Interaction buttons are registered right away, even while the entrance is still waiting
		// on the capture.
		initDefaultInteraction();
		
		interactionManager.addButton(continue_btn);
		interactionManager.addButton(menu_btn);
		interactionManager.addButton(back_btn);
		
		Time.timeScale = 1;
		
		Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", "PauseScreen"));

		// This call passes false, and onClose makes the matching call with true.
		GameConfigVO.instance.applyRendererQuality(false);
	}

	public ScreenCaptureSession takeScreenshot()
	{
		Debug.Log ("takeScreenshot");
		
		// This uses Unity's object truth test: the capture component is added to this GameObject
		// on first use and reused on later pauses.
		if (!m_CaptureSession)
		{
			m_CaptureSession = gameObject.AddComponent<ScreenCaptureSession>();
		}
		
		m_CaptureSession.captureNextFrame = true;
		
		// The result is kept in m_CaptureResult, which setScreenshot and both share handlers read;
		// the session is returned so the caller can hook its onComplete.
		m_CaptureSession.captureFrame(delegate(CaptureResult obj) {
			m_CaptureResult = obj;
		});
		
		return m_CaptureSession;
		
	}

	void onActiveImpl()
	{
		localFadeIn(null, 0.7f, false);
		
		// Moving the screen to the last child index draws it above every other child of the
		// overlay stage.
		screen.parent.setChildIndex(screen, screen.parent.numChildren-1);
		
		Tweener.removeTweens(title_mc);
		
		// The title's target is the original y cached in Awake; the title is then parked 250 px
		// above the top and faded out, so it drops in after a 0.5 s delay.
		Tweener.addTween(title_mc, Tweener.Hash("y", MovieClipLayoutUtils.getSrcY(title_mc), "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutCubic, "delay", 0.5f));
		title_mc.alpha = 0;
		title_mc.y = -(Screen.height+250);
		
		menu_btn.alpha = 0;
		menu_large_btn.alpha = 0;
		sound_container.alpha = 0;
		Tweener.addTween(menu_btn, Tweener.Hash("alpha", 1));
		Tweener.addTween(menu_large_btn, Tweener.Hash("alpha", 1));
		Tweener.addTween(sound_container, Tweener.Hash("alpha", 1));
		
		
		screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));
		
		Tweener.removeTweens(inner);
		Tweener.addTween(inner, Tweener.Hash("y", inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutCubic, "delay", 0));
		// The panel starts one screen height plus the layout height below its place and tweens
		// back to the y read just above.
		inner.y = Screen.height + mcl.localScreenSize.y;
		inner.alpha = 1;
		
		screen.visible = true;
		
		GameButtonTweens.facebookButtonRight(fb_btn, null, null, null, true);
		GameButtonTweens.twitterButtonRight(tw_btn, null, null, null, true);

		GameSoundManager.instance.playSfx(SfxConstants.SFX_PANEL_SLIDE_IN);
	}
	
	public void setScreenshot(Texture2D tex)
	{
		MovieClip polaroid = inner.getChildByName<MovieClip>("polaroid");
		
		// Clear out the last bmp if applicable
		if (m_ScreenShotBmp != null)
		{
			// The previous holder is detached from the polaroid and its bitmap cleared before a
			// new one is built, so repeated pauses do not stack images.
			polaroid.removeChild(m_ScreenShotClip);
			m_ScreenShotClip = null;
			m_ScreenShotBmp.graphics.clear();
		}
		
		if ((bool) tex)
		{
			m_ScreenShotClip = new DisplayObjectContainer();
			// The clip rect crops the image to a 503 by 379 window starting at (14, 21) inside the
			// polaroid.
			m_ScreenShotClip.clipRect = new Rect(14, 21, 503, 379);
			
			m_ScreenShotBmp = new Bitmap(m_CaptureResult.frames[0],0, 0, "auto", true);
			
			// The bitmap's centre is placed at (273.85, 210.65) using integer halves of the
			// texture size: a 1024 by 768 texture lands at x = 273.85 - 512 = -238.15 and y =
			// 210.65 - 384 = -173.35, and the clip rect trims the overflow.
			m_ScreenShotBmp.x = 273.85f - tex.width / 2;
			
			//can't center here because of some texture weird sizes
			m_ScreenShotBmp.y = 210.65f - tex.height / 2;
			
			m_ScreenShotClip.addChild(m_ScreenShotBmp);
			
			polaroid.addChild(m_ScreenShotClip);
			
			
		}
	}
	
	public void onViewScreenshot(CEvent e)
	{
	}
	
	public override void onClose ()
	{
		localFadeOut(null);
		Tweener.addTween(menu_btn, Tweener.Hash("alpha", 0 , "time", 0.5f));
		Tweener.addTween(menu_large_btn, Tweener.Hash("alpha", 0 , "time", 0.5f));
		Tweener.addTween(sound_container, Tweener.Hash("alpha", 0 , "time", 0.5f));
		Tweener.removeTweens(inner);
		// The slide-out starts at once; HUD.unPauseGame runs and the screen hides only when the
		// 0.5 s tween ends, while game time scale and render quality are set back immediately.
		Tweener.addTween(inner, Tweener.Hash("y", Screen.height + mcl.localScreenSize.y, "alpha", 0, "time", 0.5f, "transition", Tweener.TransitionType.easeOutCubic, "delay", 0)).
			OnComplete(delegate(){
			
			if (HUD.instance)
			{
				HUD.instance.unPauseGame();
			}
			
			screen.visible = false;
		});

		SnakeController.instance.setTimeScale(SnakeController.instance.gameTimeScale);
		
		GameConfigVO.instance.applyRendererQuality(true);

		m_ScreenShotBmp = null;
		
		if (m_ScreenShotBmp != null)
		{
			if (m_ScreenShotBmp.parent != null)
			{
				m_ScreenShotBmp.parent.removeChild(m_ScreenShotBmp);
			}
			
			m_ScreenShotBmp = null;
		}
	}
	
	void onBack(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		CongaUIController.instance.closeModalScreen(this);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
	}
	
	void onQuit(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		
		// The first level of town 0, outside survival, is treated as the tutorial. Leaving it
		// completes the primary mission and unlocks the next level before the map loads.
		if (m_LevelInfo.townLevelIndex == 0 && m_LevelInfo.parentTown.townId == 0
			&& !m_LevelInfo.isSurvival)
		{
			Debug.Log("Skipping tutorial mission");
			if (MissionManagerBehaviour.instance.activePrimaryMission)
			{
				MissionManagerBehaviour.instance.activePrimaryMission.completeMission();
			}
			m_LevelInfo.unlockNextLevel(true);
		}
		
		// Loading and analytics run only when a HUD exists; the menu level is loaded once the
		// loading screen completes, with the HUD level's id passed as lastLevelId.
		if (HUD.instance)
		{
			LoadingScreenComponent.instance.showLevelLoading().OnComplete(delegate() {
				MenuOptionsVO options = new MenuOptionsVO("map");
				options.lastLevelId = HUD.instance.m_LevelInfo.uniqueLevelId;
				
				
				CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, options);
			});
			
		}
		
		
		if (HUD.instance)
		{
			Analytics.track(GameConstants.TRACK_PAUSE_EXIT, CoreApplication.Hash("levelId", HUD.instance.m_LevelInfo.uniqueLevelId));
		}
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
	}
	
	public void setLevelInfo(MapLevelInfoVO levelInfo)
	{
		m_LevelInfo = levelInfo;
		
		
		TextField title_txt = inner.getChildByName<TextField>("title_txt");
		
		title_txt.text = string.Empty + levelInfo.displayName;
		
		ButtonUtils.autoFitTextField(title_txt, new Vector2(0.0f, -6f), 0.1f);
		
		int i;
		// All eight rows, m0 to m7, are first reset with null, then active missions overwrite rows
		// from m0, up to MAX_ACTIVE_MISSIONS; with three active missions, m0 to m2 are filled and
		// m3 to m7 stay cleared.
		for (i=0; i<8; i++)
		{
			MissionContainerHelper.setMissionInfoRow(inner, "m"+i, null, i);
		}
		
		i = 0;
		
		List<MissionStateVO> activeMissions = GameConfigComponent.instance.playerProgress.getAllActiveMissionsForLevel(m_LevelInfo.uniqueLevelId);
		for (int mi=0; mi<activeMissions.Count; mi++)
		{
			MissionStateVO mst = activeMissions[mi];
			
			// The break comes before the increment, so i and mi stay equal and each row gets its
			// mission's own index.
			if (i >= GameConstants.MAX_ACTIVE_MISSIONS) break;
			
			MissionContainerHelper.setMissionInfoRow(inner, "m"+i, mst, mi);
			
			i++;
		}		
		
		// This is the same tutorial test as in onQuit; it shows the wide SKIP TUTORIAL button in
		// place of MAP.
		if (m_LevelInfo.townLevelIndex == 0 && m_LevelInfo.parentTown.townId == 0
			&& !m_LevelInfo.isSurvival)
		{
			menu_large_btn.visible = true;
			menu_btn.visible = false;
			
			ButtonUtils.setAutoFitButtonText(menu_large_btn, "SKIP TUTORIAL");
			
			
		} else
		{
			menu_btn.visible = true;
			menu_large_btn.visible = false;
		}
	}
	
	
	
	void onFacebookShareLevel(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		
		// Link parameters and message text come from the stored level info; the first captured
		// frame is attached when a capture exists, otherwise null is passed.
		Dictionary<string, object> linkParams = GameButtonTweens.addLinkLocalParams(CoreApplication.Hash("levelInfo", m_LevelInfo));
		
		PumpkinSocial.instance.postFacebook(Localization.t("ID_SOCIAL_PAUSE_FB", CoreApplication.Hash("levelInfo", m_LevelInfo)),
		                                    Localization.t("ID_SOCIAL_PAUSE_FB_LINK", linkParams), m_CaptureResult != null ? m_CaptureResult.frames[0] : null);
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_CLICK1);
	}
	
	void onTwitterShareLevel(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		
		PumpkinSocial.instance.postTwitter(Localization.t("ID_SOCIAL_PAUSE_TW", CoreApplication.Hash("levelInfo", m_LevelInfo)), m_CaptureResult != null ? m_CaptureResult.frames[0] : null);
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
	}
	
	public override void Update ()
	{
		base.Update ();
		
		// Both conditions must hold: more than 3 s since m_ActiveTime with the screen active, then
		// start on player 0 or Escape calls onClose directly, without going through the
		// controller.
		if (Time.timeSinceLevelLoad - m_ActiveTime > 3 && screenActive)
		if (PumpkinInputManager.instance.GetStartDown(0) || Input.GetKeyDown(KeyCode.Escape))
		{
			onClose();
		}
	}

	void onUpdateRotationUIState(CEvent e = null)
	{
		// Depends on setLevelInfo having run first, and tests the same tutorial level as it.
		if (m_LevelInfo.townLevelIndex == 0 && m_LevelInfo.parentTown.townId == 0
			&& !m_LevelInfo.isSurvival)
		{
			menu_large_btn.visible = true;
			menu_btn.visible = false;
		}
		else
		{
			menu_btn.visible = true;
			menu_large_btn.visible = false;
		}
	}

}
