/*
 * Shows and hides an SWF-based animated loading screen on the overlay camera's stage. Each show
 * method builds a new MovieClip from the same symbol, puts it at the top of the stage and wires up
 * the cancel button. The modal variant also starts a timer that Update checks, and it reveals the
 * cancel button once cancelTimeout seconds have passed. hideLoadingScreenModal, which cancel also
 * calls, fades the current screen out and removes it from the stage when the fade ends. The static
 * instance is set in Awake, so callers can reach it before the component starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.swf;
using pumpkin.tweener;
using pumpkin.ui;
using pumpkin.core.text;
using pumpkin.events;



public class LoadingScreenComponent : CoreComponentBehaviour
{
	public static LoadingScreenComponent instance;
	public string movieClipUri;
	
	
	public MovieClip screen;

	public MovieClip inner;

	public MovieClip bg;
	
	public static int animFps = 30;
	
	
	public float showLoadTime = 0;	//seconds at which load started

	public float cancelTimeout = 0; // seconds duration to force show the load screen's cancel button
	
	public MovieClip cancel_btn;
	public bool cancel_btn_visible = false;

	public float bgAlpha = 1;
	
	/// <summary>
	/// Frame of the inner 'anim' clip, saved when the level-loading fade-in finishes and used to
	/// resume the animation on the next level. It is -1 until that happens.
	/// </summary>
	protected int m_RestoreFrameId = -1;
	
	public void Awake()
	{
		instance = this;
	}
		
	public override IEnumerator OnComponentStart ()
	{
		yield break;
	}
	
	
	//For level to level transitioning without interruption
	public void handleLevelChangeAwake()
	{
		showLoadTime = 0;
		this.cancelTimeout = 0;

		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		
		screen = new MovieClip(GameConstants.LOADING_SCREEN_ANIMATED1_MC);
		
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);

		inner = screen.getChildByName<MovieClip>("inner");
		bg = screen.getChildByName<MovieClip>("bg");
		
		bg.alpha = 1;
		
		var pp = screen.parent;
		// Moving the screen to the last child index draws it above everything else on the stage.
		pp.setChildIndex(screen, pp.numChildren-1);
		
		
		
		inner.getChildByName<MovieClip>("anim").gotoAndPlay(m_RestoreFrameId);


		cancel_btn = screen.getChildByName<MovieClip>("cancel_btn");
		ScreenUtils.createButtonWithLabel(cancel_btn, Localization.t("ID_LOADINGSCREEN_CANCEL"), onCancel);
		ButtonUtils.autoFitButtonText(cancel_btn, new Vector2(0,-6), 0.1f);
		
		// The button is hidden through alpha here; its visible flag follows cancel_btn_visible
		// through onUpdateRotationUIState.
		cancel_btn.alpha = 0;
		
		screen.addEventListener("LayoutGUIProfileChange", onUpdateRotationUIState);
		onUpdateRotationUIState();

	}
	
	public void forceLoadingScreenTop()
	{
		var stage = MovieClipOverlayCameraBehaviour.instance.stage;
		
		stage.setChildIndex(screen, stage.numChildren-1);
	}

	/// <summary>
	/// Fades a new screen in over 0.75 s and saves the animation frame when the fade ends. The
	/// cancel button is hidden and no cancel timer starts.
	/// </summary>
	public TweenerObj showLevelLoading()
	{

		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		
		screen = new MovieClip(GameConstants.LOADING_SCREEN_ANIMATED1_MC);
		
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);
		
		inner = screen.getChildByName<MovieClip>("inner");
		bg = screen.getChildByName<MovieClip>("bg");
		
		bg.alpha = 1;
		
		var pp = screen.parent;
		pp.setChildIndex(screen, pp.numChildren-1);
		
		

		cancel_btn = screen.getChildByName<MovieClip>("cancel_btn");
		ScreenUtils.createButtonWithLabel(cancel_btn, Localization.t("ID_LOADINGSCREEN_CANCEL"), onCancel);
		ButtonUtils.autoFitButtonText(cancel_btn, new Vector2(0,-6), 0.1f);
		
		screen.addEventListener("LayoutGUIProfileChange", onUpdateRotationUIState);
		onUpdateRotationUIState();
		

		Tweener.removeTweens(screen);
		var tw = Tweener.addTween(screen, Tweener.Hash("alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.linear, "delay", 0));
		
		//show it
		screen.alpha = 0;
		
		tw.OnComplete(delegate()
		{
			m_RestoreFrameId = (inner.getChildByName<MovieClip>("anim") as MovieClipPlayer).currentFrame;
		});
		
		cancel_btn.alpha = 0;
		cancel_btn.visible = cancel_btn_visible = false;
		
		return tw;
	}

    /// <summary>
    /// Builds the same screen as showLevelLoading, but with a 90% opaque background and a cancel
    /// timer that starts now. With the default timeout of 0, the button appears on the first Update
    /// after the screen is shown.
    /// </summary>
    public TweenerObj showLoadingScreenModal(float cancelTimeout = 0)
	{
		
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		
		screen = new MovieClip(GameConstants.LOADING_SCREEN_ANIMATED1_MC);
		
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);

		inner = screen.getChildByName<MovieClip>("inner");
		bg = screen.getChildByName<MovieClip>("bg");


		bg.alpha = 0.9f;
		
		var pp = screen.parent;
		pp.setChildIndex(screen, pp.numChildren-1);
		
		

		cancel_btn = screen.getChildByName<MovieClip>("cancel_btn");
		ScreenUtils.createButtonWithLabel(cancel_btn, Localization.t("ID_LOADINGSCREEN_CANCEL"), onCancel);
		ButtonUtils.autoFitButtonText(cancel_btn, new Vector2(0,-6), 0.1f);
		
		screen.addEventListener("LayoutGUIProfileChange", onUpdateRotationUIState);
		onUpdateRotationUIState();

		Tweener.removeTweens(screen);
			var tw = Tweener.addTween(screen, Tweener.Hash("alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.linear, "delay", 0));

		//show it
		screen.alpha = 0;
		
		showLoadTime = Time.time;
        this.cancelTimeout = cancelTimeout;
		
		
		return tw;
	}
	
	/// <summary>
	/// Clears the cancel timer even when there is no screen, and returns null in that case. The
	/// screen is captured in a local, so the completion handler removes the clip that was faded
	/// even if a later show replaces screen.
	/// </summary>
	public TweenerObj hideLoadingScreenModal(float fadeTime = 0.5f)
	{
		showLoadTime = 0;
		

		if (screen == null)
			return null;
		
		MovieClip screenRef = screen;
		
		
		Tweener.removeTweens(screenRef);
		var tw = Tweener.addTween(screenRef, Tweener.Hash("alpha", 0, "time", fadeTime, "transition", Tweener.TransitionType.linear, "delay", 0));
		
		tw.OnComplete(delegate()
		{
			screenRef.visible = false;
			MovieClipOverlayCameraBehaviour.instance.stage.removeChild(screenRef);
		});

		return tw;
	}
	
	/// <summary>
	/// Runs the cancel timer. Once cancelTimeout has passed, it stops the timer; if the screen is
	/// still on the stage and visible, it fades the cancel button in and records it as visible. For
	/// example, a screen shown at time 10 with timeout 5 shows the button on the first frame at or
	/// after 15.
	/// </summary>
	public void Update()
	{
		if (showLoadTime <= 0)
			return;
		
        if (Time.time - showLoadTime >= cancelTimeout)
		{
			
			//If screen call .destroy() has happend as parent do not act any more ever
			if (screen == null || screen.parent == null || screen.visible == false)
			{
				showLoadTime = 0;
				return;
			}
			
			showLoadTime = 0;
			Debug.Log("Show timeout");
			
			cancel_btn.visible = cancel_btn_visible = true;
			cancel_btn.alpha = 0;
			Tweener.addTween(cancel_btn, Tweener.Hash("alpha", 1));
		}
	}

	/// <summary>
	/// Keeps the button's visibility equal to cancel_btn_visible. It runs on each show and on each
	/// layout profile change event.
	/// </summary>
	private void onUpdateRotationUIState (CEvent e = null)
	{
		cancel_btn.visible = cancel_btn_visible;
	}
		
	
	/// <summary>
	/// Bounces the pressed button, then fades the screen out with the default half-second fade.
	/// </summary>
	private void onCancel(CEvent e)
	{
		ButtonUtils.bounceAnim (e.currentTarget as DisplayObject, -1);
		
		hideLoadingScreenModal();
	}
}
