/*
 * Runs the modal that shows the player's level number, level name and a row of stars for XP
 * progress. It has two modes picked by isRewardAnim: frame 2 of the inner clip, where buttons
 * start hidden and stars are animated in, or frame 1, an info panel with back and social buttons.
 * Awake builds the clip and finds its children once. Each onActive reads the current level from
 * player progress, starts the entrance tweens and calls setLevelUp to build the stars. In reward
 * mode, animateStageStarsToFreeSlots is then run as a coroutine to drop new stars into the empty
 * slots and show the continue button. onBack asks the UI controller to close the modal, and
 * onClose slides it out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using pumpkin.core;
using pumpkin.display;
using pumpkin.events;
using pumpkin.utils;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.ui;
using pumpkin.core.text;
using pumpkin.swf;
using pumpkin;

public class PlayerLevelScreen : CongaUIScreen
{
    /// <summary>
    /// is this modal window a reward animation, else its the normal info panel
    /// </summary>
    public bool isRewardAnim = false;

    MovieClip play_btn;
    MovieClip back_btn;
    MovieClip starrating;
    MovieClip fb_btn;
    MovieClip tw_btn;

    MovieClip level_title_mc;
    MovieClip progress_title_mc;
    MovieClip star_title_mc;
    MovieClip continue_btn;

    /// <summary>
    /// Set from player progress on each onActive and read by setLevelUp for the slot count, level
    /// number and name.
    /// </summary>
    LevelUpVO m_LevelUpInfo;
    /// <summary>
    /// Filled stars, one slot per required XP star; animateStageStarsToFreeSlots reveals slots in
    /// this container by index.
    /// </summary>
    HorizontalItemContainer star_container;
    /// <summary>
    /// Empty outline stars, laid out in the same positions behind star_container, so every slot
    /// shows a base even when its filled star is hidden.
    /// </summary>
    HorizontalItemContainer star_container_base;

    public PlayerLevelScreen() : base()
    {

    }

    void Awake()
    {
        _createLocalFade();

        // Loads the shared font and UI SWFs before the screen clip is built from them.
        MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
        MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);

        screen = new MovieClip(GameConstants.PLAYER_LEVEL_MC);
        MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);

        inner = screen.getChildByName<MovieClip>("inner");
        mcl = screen.movieClipLayout;

        // Records the inner clip's original properties before any layout or tween changes them.
        MovieClipLayoutUtils.cacheScreenOriginalProps(inner);

        // Stops the timeline so the frame stays put until onActive picks frame 1 or frame 2.
        inner.stop();

        // find and setup
        back_btn = inner.getChildByName<MovieClip>("back_btn");
        continue_btn = inner.getChildByName<MovieClip>("continue_btn");
        ScreenUtils.createButtonWithLabel(back_btn, "X", onBack);
        // Both the X button and the continue button close the modal through onBack.
        ScreenUtils.createButtonWithLabel(continue_btn,"CONTINUE", onBack);

        fb_btn = inner.getChildByName<MovieClip>("fb_btn");
        tw_btn = inner.getChildByName<MovieClip>("tw_btn");
        ScreenUtils.createButton(fb_btn, onFacebookShareLevel);
        ScreenUtils.createButton(tw_btn, onTwitterShareLevel);

        level_title_mc = inner.getChildByName<MovieClip>("level_title_mc");
        star_title_mc  = inner.getChildByName<MovieClip>("star_title_mc");

        star_container = new HorizontalItemContainer(inner.getChildByName<MovieClip>("star_container"));
        star_container_base = new HorizontalItemContainer(inner.getChildByName<MovieClip>("star_container_base"));
    }

    public override void onActive()
    {
        // fade in local ui
        localFadeIn(null, 0.7f);

        m_LevelUpInfo = GameConfigComponent.instance.playerProgress.getPlayerLevel();

        // layout screen
        screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));

        Tweener.removeTweens(inner);
        // The tween takes the inner clip's current y as its destination before the next line moves
        // the clip to the start position, so the panel slides in from mcl.localScreenSize.y. The
        // same capture-then-reset order is used for the title tweens below.
        Tweener.addTween(inner, Tweener.Hash("y", inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutExpo, "delay", 0));
        inner.y = mcl.localScreenSize.y;
        inner.alpha = 1;

        // show it
        screen.visible = true;

        if (isRewardAnim)
        {
            inner.gotoAndStop(2);
            // The progress title is looked up only after the jump to frame 2, and in info mode the
            // field is set to null instead.
            progress_title_mc = inner.getChildByName<MovieClip>("progress_title_mc");

            Tweener.removeTweens(progress_title_mc);
            Tweener.addTween(progress_title_mc, Tweener.Hash("y", progress_title_mc.y, "alpha", 1, "time", 0.55f, "transition", Tweener.TransitionType.easeOutExpo, "delay", 0.5f));
            progress_title_mc.alpha = 0;
            // Starts the title well above the screen (screen height plus 250, negated), so it
            // drops in after a 0.5 s delay.
            progress_title_mc.y = -(Screen.height + 250);
        }
        else
        {
            progress_title_mc = null;
            inner.gotoAndStop(1);
        }
        Tweener.removeTweens(level_title_mc);
        Tweener.addTween(level_title_mc, Tweener.Hash("y", level_title_mc.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutExpo, "delay", 0.5f));
        level_title_mc.alpha = 0;
        level_title_mc.y = -(Screen.height + 250);

        Tweener.removeTweens(star_title_mc);
        Tweener.addTween(star_title_mc, Tweener.Hash("scaleX",1,"scaleY",1, "alpha", 1,"rotation",0, "time", 0.75f, "transition", Tweener.TransitionType.easeOutExpo, "delay", 0.5f));
        // The star title spins in from 270 degrees and grows from zero scale to full size.
        star_title_mc.rotation = 270;
        star_title_mc.scaleX = 0;
        star_title_mc.scaleY = 0;

        // postioning/anims
        if (!isRewardAnim)
        {   
            back_btn.visible = true;
            fb_btn.visible = true;
            tw_btn.visible = true;

            GameButtonTweens.facebookButtonRight(fb_btn, "ID_SOCIAL_PLAYERLEVEL_FB");
            GameButtonTweens.twitterButtonRight(tw_btn, "ID_SOCIAL_PLAYERLEVEL_TW");
            continue_btn.visible = false;
            
        }
        else
        {
            fb_btn.visible = false;
            tw_btn.visible = false;
            back_btn.visible = false;
            continue_btn.visible = false;
        }

        // show info based on levelup Id
        if (m_LevelUpInfo != null)
        {
            // Fills the star rows and texts only when player progress returned a level; otherwise
            // the clips keep their previous contents.
            setLevelUp(m_LevelUpInfo);
        }

        // dispatch anim
        if (isRewardAnim)
        {
            GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELPRGORESS_SLIDE_IN, 1);
        }
        else
        {
            GameSoundManager.instance.playSfx(SfxConstants.SFX_PANEL_SLIDE_IN, 1);
        }

        // interaction
        initDefaultInteraction("back_btn");
        // initDefaultInteraction may leave the manager unset, so the back button is selected only
        // when a manager exists.
        if (interactionManager != null)
        {
            interactionManager.setSelected(back_btn, true);
        }
    }

    public override void onClose()
    {
        localFadeOut();

        Tweener.removeTweens(inner);
        // Slides the panel down past the bottom of the screen while fading it out, and hides the
        // screen only when the tween ends.
        Tweener.addTween(inner, Tweener.Hash("y", Screen.height + mcl.localScreenSize.y, "alpha", 0, "time", 0.5f, "transition", Tweener.TransitionType.easeOutExpo, "delay", 0)).OnComplete(()=>{ 
            screen.visible = false; 
        });

        if (isRewardAnim)
        {
            GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELPRGORESS_SLIDE_OUT, 1);
        }
        else
        {
            GameSoundManager.instance.playSfx(SfxConstants.SFX_PANEL_SLIDE_OUT, 1);
        }
    }

    /// <summary>
    /// The share buttons only bounce and play a click sound.
    /// </summary>
    void onFacebookShareLevel(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject, -1);
        GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_CLICK1, 1);
    }

    void onTwitterShareLevel(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject, -1);
        GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1, 1);
    }

    void onBack(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject, -1);
        // Closing goes through the UI controller, which is expected to call onClose for the
        // slide-out.
        CongaUIController.instance.closeModalScreen(this);
        GameSoundManager.instance.playSfx(SfxConstants.SFX_GENERAL_BTN_CONTINUE_CLICK1, 1);
    }

    void setLevelUp(LevelUpVO levelUpInfo)
    {
        m_LevelUpInfo = levelUpInfo;

        PlayerProgressVO pp = GameConfigComponent.instance.playerProgress;

        // stars
        star_container.clear();
        // Both rows are cleared so that calling this again does not add slots to those already
        // there.
        star_container_base.clear();

        // Builds one slot per required XP star. The first xpStarProgress slots show their filled
        // star on frame 2, and the rest are hidden on frame 1. For example, with xpRequired 5 and
        // xpStarProgress 2, slots 0 and 1 are filled, and slots 2 to 4 show only the base star.
        for (int i = 0; i < m_LevelUpInfo.xpRequired; ++i)
        {
            // stop base clip
            MovieClip item = star_container.addItem();
            item.stop();
            MovieClip basestar = star_container_base.addItem();
            basestar.stop();

            MovieClip baseClip;
            baseClip = item.getChildByName<MovieClip>("base");
            baseClip.gotoAndStop(2);
            baseClip = basestar.getChildByName<MovieClip>("base");
            baseClip.gotoAndStop(2);

            basestar.visible = true;

            if (i >= pp.xpStarProgress)
            {
                item.gotoAndStop(1);
                item.visible = false;
            }
            else
            {
                item.gotoAndStop(2);
                item.visible = true;
            }
        }

        star_container.layoutCenter();
        star_container_base.layoutCenter();

        // texts
        TextField t;
        MovieClip num_cont = inner.getChildByName<MovieClip>("level_num_container");
        t = num_cont.getChildByName<TextField>("txt");
        t.text = "LEVEL " + m_LevelUpInfo.levelId;

        MovieClip title_cont = inner.getChildByName<MovieClip>("level_name_container");
        t = title_cont.getChildByName<TextField>("txt");
        t.text = Localization.t(m_LevelUpInfo.displayName);

      
        // scale txt if too long
        ButtonUtils.autoFitTextField(t, new UnityEngine.Vector2(0,-6), 0.10f);

    }

    /// <summary>
    /// Coroutine that reveals one empty slot for each incoming star, starting at the player's
    /// current xpStarProgress. The incoming clips are only counted. It needs setLevelUp to have
    /// built enough slots: with progress 2 and three incoming stars it uses slots 2, 3 and 4, so
    /// xpRequired must be at least 5. The loop bound re-reads xpStarProgress on each pass.
    /// </summary>
    public IEnumerator animateStageStarsToFreeSlots(List<MovieClip> incomingStars)
    {

        PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;

        int i = playerProgress.xpStarProgress;
        while (i < (playerProgress.xpStarProgress + incomingStars.Count))
        {
            MovieClip star = star_container.getItem(i);

            star.visible = true;

            GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELPROGRESS_STAR_DROP, 1);
            star.gotoAndStop(2);
            star.scaleX = 5;
            star.scaleY = 5;
            star.rotation = 45;
            star.alpha = 0;

            // The tween captures the slot position as its destination before the star is moved
            // away below. This lets it fly in from a random offset while shrinking from scale 5,
            // unrotating and fading in.
            Tweener.addTween(star, Tweener.Hash(
                         "x", star.x,
                         "y", star.y,
                         "scaleX", 1,
                         "scaleY", 1,
                         "rotation", 0,
                         "alpha", 1,
                         "time", 0.7f,
                         "transition", Tweener.TransitionType.linear))
                .OnComplete(() =>
                {
                    ButtonUtils.bounceAnim(star);
                });

            // Offsets the star by up to 500 units on each axis from its slot, so each star enters
            // from a different point.
            star.x += Random.Range(-500, 500);
            star.y += Random.Range(-500, 500);

            // Waits 0.8 s per star, longer than the 0.7 s tween, so each star lands before the
            // next one drops.
            yield return new WaitForSeconds(0.8f);

            ++i;
        }


        // Once all stars are placed, the continue button appears with a bounce, and the social
        // buttons get the same tweens as in info mode.
        continue_btn.visible = true;
        continue_btn.alpha = 1;
        Tweener.addTween(continue_btn, Tweener.Hash("alpha", 1));
        ButtonUtils.bounceAnim(continue_btn);

        GameButtonTweens.facebookButtonRight(fb_btn, "ID_SOCIAL_PLAYERLEVEL_FB");
        GameButtonTweens.twitterButtonRight(tw_btn, "ID_SOCIAL_PLAYERLEVEL_TW");

        Debug.Log("animateStageStarsToFreeSlots exit");

    }

}
/// <summary>
/// Holds the promo redeem reply, filled from the server's JSON by PromoCodeScreen. actionId picks
/// the reward branch, amt is used as a coin count, a positive gate or a console flag, and itemId
/// names an item or level.
/// </summary>
public class PromoRedeemVO : pumpkin.core.net.ValueObject
{

    public int actionId;

    public string itemId;

    public float amt;

    /// <summary>
    /// If the server leaves this empty, PromoCodeScreen fills in its own text before showing it in
    /// the result dialog.
    /// </summary>
    public string message;

}
