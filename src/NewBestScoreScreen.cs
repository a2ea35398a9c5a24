/*
 * Shows a modal panel announcing a new best zombie count. Awake builds the clip tree once, wires
 * the buttons and records inner's starting x. Each time the screen opens, onActive replays the
 * entrance: it slides the panel and title in, grows and spins the glow and light shafts, and
 * writes zombieCount into the counter. onClose reverses those effects and hides the screen when
 * the slide-out ends. The zombieCount field must hold the value before onActive runs, because
 * onActive passes that field to setZombieCount and the share button tweens.
 */
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.text;
using pumpkin.ui;
using pumpkin.swf;
using pumpkin.analytics;
using UnityEngine;
using pumpkin.events;

public class NewBestScoreScreen : CongaUIScreen
{
	MovieClip play_btn;
	MovieClip back_btn;
	MovieClip level_title_mc;
	MovieClip fb_btn;
	MovieClip tw_btn;
	MovieClip zombiecnt_container;
	MovieClip continue_btn;
	MovieClip title_mc;
	MovieClip reward_base;
	
	LevelUpVO m_LevelUpInfo;
	LevelUpVO m_NextLevelUpInfo;
	
	public int zombieCount;
	
	private float inner_start_x;
	
	public NewBestScoreScreen() : base()
	{
		
	}
	
	void Awake()
	{
		_createLocalFade();
		
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		
		// The screen clip is added to the overlay stage once and stays there; showing and hiding
		// only toggle visibility and tween its children.
		screen = new MovieClip(GameConstants.NEW_BEST_SCORE_MC);
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);
		
		inner = screen.getChildByName<MovieClip>("inner");
		mcl = screen.movieClipLayout;
		MovieClipLayoutUtils.cacheScreenOriginalProps(inner);
		inner.stop();		

		zombiecnt_container = screen.getChildByName<MovieClip>("zombiecnt_container");	
		
		back_btn = inner.getChildByName<MovieClip>("back_btn");
		continue_btn = inner.getChildByName<MovieClip>("continue_btn");

		// Both the X and CONTINUE buttons go through onBack; onActive hides X, so CONTINUE is the
		// visible way out.
		ScreenUtils.createButtonWithLabel(back_btn, "X", onBack);
		ScreenUtils.createButtonWithLabel(continue_btn, "CONTINUE", onBack);		
		
		fb_btn = inner.getChildByName<MovieClip>("fb_btn");
		tw_btn = inner.getChildByName<MovieClip>("tw_btn");
		
		ScreenUtils.createButton(fb_btn, onFacebookShareLevel);
		ScreenUtils.createButton(tw_btn, onTwitterShareLevel);
		
		level_title_mc = inner.getChildByName<MovieClip>("level_title_mc");
		
		inner_start_x = inner.x;
	}
	
	public override void onActive ()
	{
		// When a manager exists it is disabled here, and nothing in this class turns it back on.
		if (interactionManager != null)
		{
			interactionManager.enabled = false;
		}
		
		localFadeIn(null, 0.7f, false);
		
		inner.gotoAndStop(2);
		
		PlayerProgressVO player = GameConfigComponent.instance.playerProgress;
		
		screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));
		
		Tweener.removeTweens(inner);
		// The tween target is read from inner's current layout y before inner is moved down by the
		// local screen height, so the panel slides back up to where the layout placed it; the
		// title and shafts use the same read-then-move order.
		Tweener.addTween(inner, Tweener.Hash("y", inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutCubic, "delay", 0));
		inner.y = mcl.localScreenSize.y;
		inner.alpha = 1;
		
		screen.visible = true;
		
		Tweener.removeTweens(level_title_mc);
		// The title drops in from above the screen after 0.85 s and takes 2.1 s to settle, so it
		// lands after the panel's 0.75 s slide.
		Tweener.addTween(level_title_mc, Tweener.Hash("y", level_title_mc.y, "alpha", 1, "time", 2.1f, "transition", Tweener.TransitionType.easeOutCubic, "delay", .85f));
		level_title_mc.alpha=0;
		level_title_mc.y=-(Screen.height+250);
		
		back_btn.visible = false;
		continue_btn.visible=true;		
		
		fb_btn.visible=true;
		tw_btn.visible=true;

		GameButtonTweens.facebookButtonRight(fb_btn, "ID_SOCIAL_BESTSCORE_FB", CoreApplication.Hash("zombieCount", zombieCount), null, true);
		GameButtonTweens.twitterButtonRight(tw_btn, "ID_SOCIAL_BESTSCORE_TW", CoreApplication.Hash("zombieCount", zombieCount), null, true);
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_IN1);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_EXPLODEFX1);

		
		MovieClip bg_glow = inner.getChildByName<MovieClip>("bg_glow");
		Tweener.addTween(bg_glow, Tweener.Hash("scaleX", 1, "scaleY", 1, "time", 0.3f , "transition" , Tweener.TransitionType.easeOutBack));
		bg_glow.visible = true;		
		
		MovieClip lightshafts = inner.getChildByName<MovieClip>("light_shafts");
		Tweener.addTween(lightshafts, Tweener.Hash("alpha", 1, "time", 0.3f));
		
		lightshafts.visible = true;
		// Long rotation tweens keep the shafts turning: 18000 degrees over 500 s is 36 degrees per
		// second, and the second layer's 9000 degrees is half that, 18 degrees per second.
		Tweener.addTween(lightshafts, Tweener.Hash("rotation", 18000, "time", 500));
		Tweener.addTween(lightshafts, Tweener.Hash("delay" , 0 ,"scaleX", 1, "scaleY", 1, "time", 0.3f));
		lightshafts.scaleX = lightshafts.scaleY = 0;

		MovieClip lightshafts2 = inner.getChildByName<MovieClip>("light_shafts_2");
		Tweener.addTween(lightshafts2, Tweener.Hash("rotation", 9000, "time", 500));
		Tweener.addTween(lightshafts2, Tweener.Hash("delay" , 0 ,"scaleX", 1, "scaleY", 1, "time", 0.3f));
		lightshafts2.scaleX = lightshafts2.scaleY = 0;
		lightshafts2.rotation += 45;
		lightshafts2.visible = true;
		// The second shaft layer starts 45 degrees further round and is drawn additively with a
		// half-transparent tint over the first.
		lightshafts2.blendMode = BlendMode.ADD;
		lightshafts2.colorTransform = new Color(78 / 255f, 45 / 255f, 186 / 255f, 0.5f);
		
		Tweener.addTween(bg_glow, Tweener.Hash("delay" , 0 ,"scaleX", 1, "scaleY", 1, "time", 0.3f));
		// The glow's scale is zeroed after its tweens are queued, so it grows in from nothing over
		// 0.3 s.
		bg_glow.scaleX = bg_glow.scaleY = 0;
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_IN2);
		setZombieCount(zombieCount);
		
		Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", "NewBestScoreScreen", "zombieCount", zombieCount));
	}
	
	public override void onClose ()
	{
		localFadeOut(null);
		StopAllCoroutines();
		
		MovieClip bg_glow = inner.getChildByName<MovieClip>("bg_glow");
		Tweener.addTween(bg_glow, Tweener.Hash("scaleX", 0, "scaleY", 0, "time", 0.3f , "transition" , Tweener.TransitionType.easeOutBack));
		
		MovieClip lightshafts = inner.getChildByName<MovieClip>("light_shafts");
		Tweener.addTween(lightshafts, Tweener.Hash("alpha", 0, "time", 0.3f));
		Tweener.addTween(lightshafts, Tweener.Hash("delay" , 0, "scaleX", 0, "scaleY", 0, "time", 0.3f));
		
		MovieClip lightshafts2 = inner.getChildByName<MovieClip>("light_shafts_2");
		Tweener.addTween(lightshafts2, Tweener.Hash("delay" , 0 ,"scaleX", 0, "scaleY", 0, "time", 0.3f));		
		
		Tweener.removeTweens(inner);
		// The panel slides below the screen and fades after a 0.5 s delay, which gives the 0.3 s
		// shrink of the glow and shafts time to finish; screen.visible is cleared only when this
		// tween completes.
		Tweener.addTween(inner, Tweener.Hash("y", Screen.height + mcl.localScreenSize.y, "delay", 0.5f, "alpha", 0, "time", 0.5f, "transition", Tweener.TransitionType.easeOutCubic)).
		OnComplete(delegate() {
			screen.visible = false;
		});
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_OUT1);

	}
	
	void onFacebookShareLevel(CEvent e)
	{
		// The share handlers only bounce the button and play a click; they post nothing
		// themselves.
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_CLICK1);
	}
	
	void onTwitterShareLevel(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
	}
	
	void onBack(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		// The modal is closed through the shared UI controller rather than by calling onClose
		// directly.
		CongaUIController.instance.closeModalScreen(this);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_GENERAL_BTN_CONTINUE_CLICK1);
	}
	
	public void setZombieCount(int val)
	{
		zombieCount=val;
		
		MovieClip zombiecnt_container = inner.getChildByName<MovieClip>("zombiecnt_container");
		TextField item_cnt = zombiecnt_container.getChildByName<TextField>("item_cnt");
		
		// The int is turned into text, so 1234 becomes "1234", and autofit then shrinks it to fit
		// its box.
		item_cnt.text = string.Empty+zombieCount;
		ButtonUtils.autoFitTextField(item_cnt, new Vector2(0.0f, -6f), 0.1f);
	}
}
