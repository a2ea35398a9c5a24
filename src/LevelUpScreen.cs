/*
 * Runs the animated level-up panel shown as a modal screen. Awake builds the panel from a movie
 * clip and caches its parts. onActive resets the animation state and fills the panel with the
 * current level, then starts doLevelUpProgressionSequence. That coroutine removes the old level,
 * slides the panel out and back in, and shows the next level. It then flies the reward coins into
 * the coin display, raises the player's level and finally shows the continue button. onClose stops
 * the coroutine and animates everything out; the fields hold the cached clips and the two level
 * records that these methods share.
 */
using UnityEngine;
using System;
using System.Collections;
using pumpkin.tweener;
using pumpkin.display;
using pumpkin.text;
using pumpkin.ui;
using pumpkin.events;
using pumpkin.core.text;
using pumpkin.swf;
using pumpkin.analytics;


/// <summary>
/// Modal screen whose shared state is the cached child clips plus the current and next level
/// records; onActive must run before the coroutine, since the coroutine reads m_NextLevelUpInfo and
/// the star container that onActive fills.
/// </summary>
public class LevelUpScreen : CongaUIScreen
{
	/// <summary>
	/// When true, onActive hides every button, so the player cannot leave until the sequence shows
	/// the continue button at its end.
	/// </summary>
	public bool isRewardAnim;
	
	private MovieClip play_btn;
	private MovieClip back_btn;
	private MovieClip starrating;
	private MovieClip fb_btn;
	private MovieClip tw_btn;
	private MovieClip coins_container;
	private MovieClip star_title_mc;
	private MovieClip continue_btn;
	private MovieClip level_title_mc;
	private MovieClip up_title_mc;
	private MovieClip reward_base;
	private MovieClip prize_container;
	
	private HorizontalItemContainer star_container;
	/// <summary>
	/// Starts as the player's current level; setLevelUp overwrites it, so after the sequence
	/// switches panels it holds the next level instead.
	/// </summary>
	private LevelUpVO m_LevelUpInfo;
	private LevelUpVO m_NextLevelUpInfo;
	
	/// <summary>
	/// Resting x of the panel, captured in Awake before any tween moves it, so the slide-in from
	/// the left returns to the layout position rather than wherever a slide-out left it.
	/// </summary>
	private float inner_start_x;
	
	void Awake()
	{
		_createLocalFade();
		
		// preload shared swfs
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);
		
		// download as MovieClip
		this.screen = new MovieClip(GameConstants.LEVEL_UP_MC);
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(this.screen);
		
		this.inner = this.screen.getChildByName<MovieClip>("inner");
		this.mcl = this.screen.movieClipLayout;
		// Caches the original layout properties of inner; getSrcY later reads them to find the
		// titles' resting y once they have been moved off-screen.
		MovieClipLayoutUtils.cacheScreenOriginalProps(this.inner, null);
			
		// ready
		this.inner.stop();
		
		this.coins_container = this.screen.getChildByName<MovieClip>("coins_container");
		this.back_btn = this.inner.getChildByName<MovieClip>("back_btn");
		this.continue_btn = this.inner.getChildByName<MovieClip>("continue_btn");
		// Both the X and the CONTINUE buttons route to onBack, so either one closes the modal.
		ScreenUtils.createButtonWithLabel(this.back_btn, "X", new EventDispatcher.EventCallback(this.onBack));
		ScreenUtils.createButtonWithLabel(this.continue_btn, "CONTINUE", new EventDispatcher.EventCallback(this.onBack));
		
		this.fb_btn = this.inner.getChildByName<MovieClip>("fb_btn");
		this.tw_btn = this.inner.getChildByName<MovieClip>("tw_btn");	
		ScreenUtils.createButton(this.fb_btn, new EventDispatcher.EventCallback(this.onFacebookShareLevel));
		ScreenUtils.createButton(this.tw_btn, new EventDispatcher.EventCallback(this.onTwitterShareLevel));
		
		this.star_title_mc = this.inner.getChildByName<MovieClip>("star_title_mc");
		this.level_title_mc = this.inner.getChildByName<MovieClip>("level_title_mc");
		this.up_title_mc = this.inner.getChildByName<MovieClip>("up_title_mc");
		this.reward_base = this.inner.getChildByName<MovieClip>("reward_base");
		this.prize_container = this.inner.getChildByName<MovieClip>("prize_container");
		
		// Wraps the empty star holder so setLevelUp can add, clear and centre star clips as a row.
		this.star_container = new HorizontalItemContainer(this.inner.getChildByName<MovieClip>("star_container"));
		this.inner_start_x = this.inner.x;
		
		return;
	}
	
	public override void onActive()
	{
		// Input stays disabled during the animation; initDefaultInteraction at the end of the
		// sequence is what hands control back, with continue_btn selected.
		if (this.interactionManager != null) {
			this.interactionManager.enabled = false;
		}
		
		this.localFadeIn(null, 0.700f, false);
		// Frame 2 of inner is the panel that shows the current level; the sequence later switches
		// to frame 1 for the next level.
		this.inner.gotoAndStop(2);
		
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		this.m_LevelUpInfo = playerProgress.getPlayerLevel();
		// Looks up the record for one level above the player's stored level, because
		// incPlayerLevel only runs near the end of the sequence.
		this.m_NextLevelUpInfo = LevelUpService.instance.getByLevelId(playerProgress.xpLevel+1);
		
		// At the top level no next record exists, so the current one is reused; the sequence then
		// replays the same level instead of failing on null fields.
		if (this.m_NextLevelUpInfo == null) {
			Debug.LogError("m_NextLevelUpInfo == NULL, using current levelId " + playerProgress.xpLevel);
			this.m_NextLevelUpInfo = this.m_LevelUpInfo;
		}
		
		// dispatch layout gui event
		this.screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));
		
		// tween in from top of screen
		Tweener.removeTweens(this.inner);
		// The tween is created with the panel's resting y as its target before y is moved down to
		// localScreenSize.y, so the panel springs back to where the layout placed it.
		Tweener.addTween(this.inner, Tweener.Hash("y", this.inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0));
		this.inner.y = this.mcl.localScreenSize.y;
		this.inner.alpha = 1;
		this.screen.visible = true;
		
		this.up_title_mc.alpha = 0;
		// Parks both titles above the screen at -(Screen.height + 250) and invisible; the sequence
		// later drops them in to their cached source y.
		this.up_title_mc.y = (-(Screen.height + 250));
		this.level_title_mc.alpha = 0;
		this.level_title_mc.y = (-(Screen.height + 250));
		
		Tweener.removeTweens(this.star_title_mc);
		// Same pattern as the panel: targets are set first, then rotation 270 and scale 0 become
		// the start, so the star title spins and grows in after a 0.5s delay.
		Tweener.addTween(this.star_title_mc, Tweener.Hash(
			"scaleX", 1, "scaleY", 1, "alpha", 1, "rotation", 0, "time", 0.75f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0.5f));
		this.star_title_mc.rotation = 270;
		this.star_title_mc.scaleX = 0;
		this.star_title_mc.scaleY = 0;
		
		this.reward_base.visible = false;
		this.prize_container.visible = false;
		
		if (!this.isRewardAnim)
		{
			this.back_btn.visible = false;
			this.continue_btn.visible = true;
			this.fb_btn.visible = true;
			this.tw_btn.visible = true;
			
			GameButtonTweens.facebookButtonRight(this.fb_btn, "ID_SOCIAL_LEVELUP_TW", null, null, true);
			GameButtonTweens.twitterButtonRight(this.tw_btn, "ID_SOCIAL_LEVELUP_FB", null, null, true);
		}
		else
		{
			this.back_btn.visible = false;
			this.continue_btn.visible = false;
			this.fb_btn.visible = false;
			this.tw_btn.visible = false;
		}
		
		// Fills the panel with the current level, using the player's star progress to decide how
		// many stars show as earned.
		if (this.m_LevelUpInfo != null)
		{
			this.setLevelUp(this.m_LevelUpInfo, false, playerProgress.xpStarProgress);
		}
		
		// do levelup progression
		this.StartCoroutine(this.doLevelUpProgressionSequence());
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_IN1);
		
		// hide coins
		this.coins_container.visible = false;
		
		// track screen
		Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", "LevelUpScreen", "xpLevel", GameConfigComponent.instance.playerProgress.xpLevel));
	}
	
	public override void onClose()
	{
		// Closing mid-sequence stops the coroutine, so any later steps, such as adding coins or
		// raising the level, do not run.
		this.localFadeOut();
		
		// stop any coroutines
		this.StopAllCoroutines();
		
		// tween bg_glow
		MovieClip bg_glow = this.inner.getChildByName<MovieClip>("bg_glow");
		Tweener.addTween(bg_glow, Tweener.Hash("scaleX", 0, "scaleY", 0, "time", 0.3f, "transition", Tweener.TransitionType.easeOutExpo));
		
		MovieClip light_shafts = this.inner.getChildByName<MovieClip>("light_shafts");
		Tweener.addTween(light_shafts, Tweener.Hash("alpha", 0, "time", 0.3f));
		Tweener.addTween(light_shafts, Tweener.Hash("delay", 0, "scaleX", 0, "scaleY", 0, "time", 0.3f));
		
		MovieClip light_shafts_2 = this.inner.getChildByName<MovieClip>("light_shafts_2");
		Tweener.addTween(light_shafts_2, Tweener.Hash("delay", 0, "scaleX", 0, "scaleY", 0, "time", 0.3f));
		
		// tween out to bottom of screen
		Tweener.removeTweens(this.inner);
		// The panel waits 0.5s so the glow and shafts can shrink first, then falls below the
		// screen; it is only hidden once that tween completes.
		Tweener.addTween(this.inner, Tweener.Hash("y", Screen.height + this.mcl.localScreenSize.y, "delay", 0.5f, "alpha", 0, "time", 0.5f,
			"transition", Tweener.TransitionType.easeOutBack)).OnComplete(delegate {
			this.screen.visible = false;
		});
		
		Tweener.addTween(this.coins_container, Tweener.Hash("alpha", 0));
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_OUT1);
	}
	
	private void onFacebookShareLevel(CEvent e)
	{
		// Both share handlers only play the bounce animation and the click sound.
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);	
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_CLICK1);
	}
	
	private void onTwitterShareLevel(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
	}
	
	private void onBack(CEvent e)
	{	
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		// Asks the UI controller to close this modal; the controller is expected to call onClose
		// in turn.
		CongaUIController.instance.closeModalScreen(this);
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_GENERAL_BTN_CONTINUE_CLICK1);
	}
	
	/// <summary>
	/// Rebuilds the star row and the level texts from levelUpInfo; with tweenIn set, the number,
	/// the name and the stars also drop in from triple scale one after another.
	/// </summary>
	private void setLevelUp(LevelUpVO levelUpInfo, bool tweenIn = false, int levelProgress = 0)
	{	
		this.m_LevelUpInfo = levelUpInfo;
		
		this.star_container.clear();
		// One star per required point. For example, with xpRequired 5 and levelProgress 2, stars 0
		// and 1 take frame 2 (earned) and stars 2, 3 and 4 take frame 1 (empty).
		for (int i = 0; i < this.m_LevelUpInfo.xpRequired; i++)
		{
			MovieClip star = this.star_container.addItem();
			star.scaleX = 1;
			star.scaleY = 1;
			star.alpha = 1;
			
			if (i >= levelProgress)
			{
				star.gotoAndStop(1);
				
				MovieClip base2 = star.getChildByName<MovieClip>("base");
				// Random.Range with ints excludes its upper bound, so adding 1 lets any frame from
				// 1 to totalFrames be picked, giving each empty star a random base look.
				base2.gotoAndStop(UnityEngine.Random.Range(1, base2.totalFrames + 1));
			}
			else
			{
				star.gotoAndStop(2);
			}
		}
		// Centring is done after all stars are added, so the row stays centred whatever xpRequired
		// is.
		this.star_container.layoutCenter();
		
		MovieClip levelnum_container = this.inner.getChildByName<MovieClip>("level_num_container");
		TextField levelnum_txt = levelnum_container.getChildByName<TextField>("txt");
		levelnum_txt.text = "LEVEL " + this.m_LevelUpInfo.levelId;
		levelnum_container.alpha = 1;
		// Shrinks the text to fit its box after the string is set, since level names can vary in
		// length.
		ButtonUtils.autoFitTextField(levelnum_txt, new Vector2(0, -6));
		
		MovieClip levelname_container = this.inner.getChildByName<MovieClip>("level_name_container");
		TextField levelname_txt = levelname_container.getChildByName<TextField>("txt");
		levelname_txt.text = Localization.t(this.m_LevelUpInfo.displayName);
		levelname_container.alpha = 1;
		ButtonUtils.autoFitTextField(levelname_txt, new Vector2(0, -6));
		
		if (tweenIn)
		{
			levelnum_container.alpha = 0;
			levelnum_container.scaleX = 3;
			levelnum_container.scaleY = 3;
			// The number drops in at once, the name at 0.5s, and the stars from 1s in 0.1s steps;
			// for example, star 3 starts at 1.3s.
			Tweener.addTween(levelnum_container, Tweener.Hash("delay", 0, "alpha", 1, "scaleX", 1, "scaleY", 1, "time", 0.3f));
			GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_DROP_LEVELNUM1);
			
			levelname_container.alpha = 0;
			levelname_container.scaleX = 3;
			levelname_container.scaleY = 3;
			Tweener.addTween(levelname_container, Tweener.Hash("delay", 0.5f, "alpha", 1, "scaleX", 1, "scaleY", 1, "time", 0.3f)).OnStart(delegate {
				GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_DROP_LEVELNAME1);
			});
			
			for (int i = 0; i < this.star_container.totalItems; i++)
			{
				MovieClip star = this.star_container.getItem(i);
				
				star.alpha = 0;
				star.scaleX = 3;
				star.scaleY = 3;
				Tweener.addTween(star, Tweener.Hash("alpha", 1, "scaleX", 1, "scaleY", 1, "time", 0.3f, "delay", 1f + (i * 0.1f)));
			}
		}
	}
	
	/// <summary>
	/// Runs the whole level-up show step by step, each step waiting either a fixed time or for its
	/// slide tween to finish before the next one starts.
	/// </summary>
	public IEnumerator doLevelUpProgressionSequence()
	{
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		
		//////////////////
		// wait
		yield return new WaitForSeconds(1f);
		
		//////////////////
		// pop off last level number
		MovieClip levelnum_container = this.inner.getChildByName<MovieClip>("level_num_container");
		
		// Popping off means fading to alpha 0 while growing to 3x scale over 0.3s; the name and
		// stars below use the same effect.
		Tweener.addTween(levelnum_container, 
			Tweener.Hash(
				"alpha", 
				0, 
				"scaleX", 
				3, 
				"scaleY", 
				3, 
				"time", 
				0.3f));
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_POPOFF_CURRENT_LEVELNUM1);
		
		yield return new WaitForSeconds(0.45f);
		
		//////////////////
		// pop off last level name
		MovieClip levelname_container = this.inner.getChildByName<MovieClip>("level_name_container");
		
		Tweener.addTween(levelname_container, Tweener.Hash("alpha", 0, "scaleX", 3, "scaleY", 3, "time", 0.3f));
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_POPOFF_CURRENT_LEVELNAME1);
		
		yield return new WaitForSeconds(0.45f);
		
		//////////////////
		// pop off stars
		for (int i = 0; i < this.star_container.totalItems; i++)
		{
			MovieClip star = this.star_container.getItem(i);
			
			// Each star starts 0.1s after the one before and lasts 0.15s; with 5 stars the last
			// one ends at 0.55s, close to the 0.5s wait that follows.
			Tweener.addTween(star, Tweener.Hash("alpha", 0, "scaleX", 3, "scaleY", 3, "time", 0.15f, "delay", i * 0.1f, "transition", Tweener.TransitionType.linear));
		}
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_POPOFF_CURRENT_STARS1);
		
		yield return new WaitForSeconds(0.50f);
		
		//////////////////
		// tween out to right
		Tweener.removeTweens(this.inner);
		// Waits for this slide to finish, so the frame change below happens while the panel is
		// off-screen to the right.
		TweenerObj t = Tweener.addTween(this.inner, Tweener.Hash("x", Screen.width + this.mcl.localScreenSize.x, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0));
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_OUT1);
		yield return this.StartCoroutine(TweenerUtils.waitTweenComplete(t));
		
		//////////////////
		// ready
		this.inner.gotoAndStop(1);
		
		levelnum_container.alpha = 0;
		levelname_container.alpha = 0;
		
		this.fb_btn.visible = false;
		this.tw_btn.visible = false;
		this.continue_btn.visible = false;
		this.back_btn.visible = false;
		this.prize_container.alpha = 0;
		this.reward_base.alpha = 0;
		this.up_title_mc.alpha = 0;
		this.level_title_mc.alpha = 0;
		
		//////////////////
		// tween in from left
		this.inner.x = -this.mcl.localScreenSize.x;
		
		Tweener.removeTweens(this.inner);
		t = Tweener.addTween(this.inner, Tweener.Hash("x", this.inner_start_x, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0));
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_IN1);
		yield return this.StartCoroutine(TweenerUtils.waitTweenComplete(t));
		
		Tweener.removeTweens(this.up_title_mc);
		// The titles drop from above to their cached source y; UP lands first with a 0.35s delay
		// and LEVEL follows at 0.85s, each over 2.1s.
		Tweener.addTween(this.up_title_mc, Tweener.Hash("y", MovieClipLayoutUtils.getSrcY(this.up_title_mc), "alpha", 1, "time", 2.1f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0.35f));
		this.up_title_mc.alpha = 0;
		this.up_title_mc.y = (-(Screen.height + 250));
		
		Tweener.removeTweens(this.level_title_mc);
		Tweener.addTween(this.level_title_mc, Tweener.Hash("y", MovieClipLayoutUtils.getSrcY(this.level_title_mc), "alpha", 1, "time", 2.1f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0.85f));
		this.level_title_mc.alpha = 0;
		this.level_title_mc.y = (-(Screen.height + 250));
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_EXPLODEFX1);
		
		// tween bg_glow
		MovieClip bg_glow = this.inner.getChildByName<MovieClip>("bg_glow");
		Tweener.addTween(bg_glow, Tweener.Hash("scaleX", 1, "scaleY", 1, "time", 0.3f, "transition", Tweener.TransitionType.easeOutExpo));
		bg_glow.visible = true;
		
		// tween light_shafts
		MovieClip light_shafts = this.inner.getChildByName<MovieClip>("light_shafts");
		Tweener.addTween(light_shafts, Tweener.Hash("alpha", 1, "time", 0.3f));
		light_shafts.visible = true;
		// A rotation of 18000 degrees over 500 seconds turns the shafts at 36 degrees per second;
		// the second layer turns 9000 degrees over the same time, half as fast.
		Tweener.addTween(light_shafts, Tweener.Hash("rotation", 18000, "time", 500));
		Tweener.addTween(light_shafts, Tweener.Hash("delay", 0, "scaleX", 1, "scaleY", 1, "time", 0.3f));
		light_shafts.scaleX = light_shafts.scaleY = 0;
		
		// tween light_shafts_2
		MovieClip light_shafts_2 = this.inner.getChildByName<MovieClip>("light_shafts_2");
		
		Tweener.addTween(light_shafts_2, Tweener.Hash("rotation", 9000, "time", 500));
		Tweener.addTween(light_shafts_2, Tweener.Hash("delay", 0, "scaleX", 1, "scaleY", 1, "time", 0.3f));
		light_shafts_2.scaleX = light_shafts_2.scaleY = 0;
		
		light_shafts_2.rotation = light_shafts_2.rotation + 45;
		light_shafts_2.visible = true;
		light_shafts_2.blendMode = BlendMode.ADD;
		// Unity's Color takes 0 to 1 channels, so the 0–255 values are divided by 255; additive
		// blending at half alpha tints the second layer of shafts.
		light_shafts_2.colorTransform = new Color(78.0f / 255.0f, 45.0f / 255.0f, 186.0f / 255.0f, 0.5f);
		
		Tweener.addTween(bg_glow, Tweener.Hash("delay", 0, "scaleX", 1, "scaleY", 1, "time", 0.3f));
		bg_glow.scaleX = bg_glow.scaleY = 0;
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_SLIDE_IN2);
		
		// The next level starts with zero earned stars, so every star on the new panel appears
		// empty.
		this.setLevelUp(this.m_NextLevelUpInfo, true, 0);
		
		yield return new WaitForSeconds(1f);
		
		////////////////// 
		// tween in star title
		Tweener.removeTweens(this.star_title_mc);
		
		// Swings the star title to 45 degrees, then a chained tween swings it back to 0, each over
		// 1.75s.
		Tweener.addTween(this.star_title_mc, Tweener.Hash("rotation", 45,  "time", 1.75f, "transition", Tweener.TransitionType.easeOutBack)).OnComplete(delegate {
					Tweener.addTween(this.star_title_mc, Tweener.Hash("rotation", 0,  "time", 1.75f, "transition", Tweener.TransitionType.easeOutBack));
		});
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_DROP_STARS1);
		
		yield return new WaitForSeconds(1f);
		
		
		//////////////////
		// update coins
		if (!this.coins_container.visible)
		{
			this.coins_container.visible = true;
			this.coins_container.alpha = 0;
			Tweener.addTween(this.coins_container, Tweener.Hash("alpha", 1, "time", 0.5f));
			
			TextField coins_txt = this.coins_container.getChildByName<TextField>("coins_txt");		
			// The format groups thousands; for example, 12345 shows as 12,345 under a culture that
			// uses a comma separator.
			coins_txt.text = playerProgress.coins.ToString("#,##0");
		}
		
		//////////////////
		// update level progression
		this.reward_base.visible = true;
		this.reward_base.alpha = 0;
		this.prize_container.visible = true;
		this.prize_container.alpha = 0;
		this.reward_base.alpha = 1;
		Tweener.addTween(this.reward_base, Tweener.Hash("alpha", 1));
		this.prize_container.alpha = 1;
		Tweener.addTween(this.prize_container, Tweener.Hash("alpha", 1));
		
		ButtonUtils.bounceAnim(this.prize_container);
		
		TextField item_cnt = this.prize_container.getChildByName<TextField>("item_cnt");
		item_cnt.text = "0";
		
		int prizeCnt = this.m_NextLevelUpInfo.rewardCoins;
		// A zero or negative reward is logged and treated as 0, so the counter shows 0 instead of
		// a negative value.
		if (prizeCnt <= 0)
		{
			Debug.LogError("Invalid Level '" + this.m_NextLevelUpInfo.displayName + "' prize: " + prizeCnt);
			prizeCnt = 0;		
		}
		
		int itemCnt = prizeCnt;
		
		////////////////// 
		// calculate time and step-by-step amount needed to increment item by item
		float maxTweenTime = 5f;
		float tweenSpeedUp = 0.001f; // increase this number to get faster
		float maxTweenInterval = 0.25f;
		// The per-step time is 5s spread over the reward, capped at 0.25s. For example, 40 coins
		// give 0.125s and 10 coins give 0.5s, which is capped to 0.25s. With 0 coins the float
		// division gives infinity, which the cap also turns into 0.25s.
		float tweenTime = maxTweenTime / itemCnt;
		if (tweenTime > maxTweenInterval)
		{
			tweenTime = maxTweenInterval;
		}
		
		float incStep = 1;
		if (itemCnt > 1000)
		{
			incStep = 10;
		}
		else if (itemCnt > 10000)
		{
			incStep = 100;
		}
		
		////////////////// 
		// tween coinbase to current number from right
		MovieClip prize_cnt_clip = this.inner.getChildByName<MovieClip>("prize_cnt_clip");
		Rect prizeClipRect = prize_cnt_clip.getBounds(this.inner).rect;
		
		item_cnt.text = itemCnt.ToString("#,##0");
		
		Rect prizeMaxBounds = this.prize_container.getBounds(null).rect;
		// Scales the prize display uniformly so its width matches the prize slot. For example, a
		// 200 wide slot and a 400 wide container give a scale of 0.5.
		this.prize_container.scaleX = prizeClipRect.width / prizeMaxBounds.width;
		this.prize_container.scaleY = this.prize_container.scaleX;
		
		////////////////// 
		// create counter text field and tween
		Vector2 playerCoinsPos = this.coins_container.localToGlobal(new Vector2(0, 0));
		Vector2 localCoinsPos = this.inner.globalToLocal(playerCoinsPos);
	
		MovieClip mc = new MovieClip(GameConstants.LEVEL_UP_ZOMBIECOINSCOUNTER_MC);
		this.inner.addChild(mc);
		mc.x = prize_cnt_clip.x;
		mc.y = prize_cnt_clip.y;
		
		TextField inner_item_cnt = mc.getChildByName<TextField>("item_cnt");
		inner_item_cnt.text = "+" + itemCnt.ToString();
		mc.alpha = 1;
		
		// The +N counter starts on the prize slot, then shrinks, fades and moves to the coin
		// display over 1s; the coins are added only when this tween completes, and the counter
		// clip is then removed.
		t = Tweener.addTween(mc, Tweener.Hash("alpha", 0f, "x", localCoinsPos.x, "y", localCoinsPos.y, "scaleX", 0.5f, "scaleY", 0.5f, "time", 1f, "transition", Tweener.TransitionType.easeInQuad));
		t.OnCompleteWithTarget(delegate (DisplayObject target) {
			
			this.incCoins(itemCnt);
			
			this.inner.removeChild(target);
		});
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_COUNT_COINS1);
		
		item_cnt.text = itemCnt.ToString("#,##0");
		
		ButtonUtils.bounceAnim(this.prize_container);
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_COUNT_COINS_DONE1);
		
		// This 1s wait matches the counter's 1s flight, so the level is raised and the change
		// events are sent after the coins have landed.
		yield return new WaitForSeconds(1f);
		
		// This is the step that actually moves the player to the next level.
		playerProgress.incPlayerLevel();
		
		
		this.continue_btn.visible = true;
		this.continue_btn.alpha = 0;
		Tweener.addTween(this.continue_btn, Tweener.Hash("alpha", 1));
		ButtonUtils.bounceAnim(this.continue_btn);
		
		if (this.interactionManager != null)
		{
			this.interactionManager.setSelected(this.continue_btn, true);
		}
		
		GameButtonTweens.facebookButtonRight(this.fb_btn, "ID_SOCIAL_LEVELUP_TW", null, null, true);
		GameButtonTweens.twitterButtonRight(this.tw_btn, "ID_SOCIAL_LEVELUP_FB", null, null, true);
		
		// Tells listeners that the level and the coin total have changed, after both updates have
		// been made.
		CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerLevelUpEvent());
		CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerCoinsChangeEvent());
		
		this.initDefaultInteraction("continue_btn");
	}
			
	/// <summary>
	/// Adds amt to the shared player progress and redraws the coin text from the new total, with a
	/// bounce as feedback.
	/// </summary>
	private void incCoins(int amt)
	{
		ButtonUtils.bounceAnim(this.coins_container);
		
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		
		Debug.Log("incCoins playerProgress.coins=" + playerProgress.coins + ", amt=" + amt);
		playerProgress.coins += amt;
		
		TextField coins_txt = this.coins_container.getChildByName<TextField>("coins_txt");		
		coins_txt.text = playerProgress.coins.ToString("#,##0");	
	}
}
