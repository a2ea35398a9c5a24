/*
 * Slides buttons in from the left with a bouncing tween. Each method clears the clip's tweens,
 * queues a tween to the clip's source x, then immediately moves the clip left of that x by its
 * width plus 10. The tween target is read before the move, so the clip bounces back into place
 * after the delay. The share methods only tween, and optionally bind a click that posts text built
 * from a localization key with build parameters, when config enables that share and social is
 * available. Otherwise the button stays parked off to the left, and the returned flag reports
 * which case ran.
 */
using UnityEngine;
using System.Collections.Generic;

using pumpkin.tweener;
using pumpkin.events;
using pumpkin.text;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.ui;
using pumpkin.core.text;

public class GameButtonTweens {

	public GameButtonTweens() {
	}

    public static bool facebookButtonRight(MovieClip fb_btn, string shareTxt = null, Dictionary<string, object> shareTxtParams = null, Texture2D shareImage = null, bool bindButton = true) {
        // The parameters are always non-null from here on, with the build keys added even when
        // shareTxt is null.
        shareTxtParams = addLinkLocalParams(shareTxtParams);

        Tweener.removeTweens(fb_btn);
        bool ret = GameConfigComponent.instance.gameConfig.enableFacebookShare && PumpkinSocial.instance.isFacebookAvailable;
        if(ret) {
            
            // A 1.5 s delay here and 2.5 s for the Twitter button make the two arrive one after
            // the other.
            Tweener.addTween(fb_btn, Tweener.Hash("x", MovieClipLayoutUtils.getSrcX(fb_btn), "time", 2.75f, "transition", pumpkin.tweener.Tweener.TransitionType.easeOutBounce, "delay", 1.5f))
                .OnStart(()=>{
                    GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_SLIDE1);
                });

            if(bindButton && !string.IsNullOrEmpty(shareTxt)) {
                // Clearing the click and hover listeners first means calling this again replaces
                // the handlers rather than adding more.
                fb_btn.removeAllEventListeners(MouseEvent.CLICK);
                fb_btn.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
                fb_btn.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);

                ScreenUtils.createButton(fb_btn, (e) => {
                    ButtonUtils.bounceAnim(fb_btn);
                    string sharetxtlink = null;
                    if(shareTxt != null) {
                        // The link comes from the key with "_LINK" appended; when the lookup
                        // returns that key unchanged, no link is sent.
                        string k = shareTxt + "_LINK";
                        sharetxtlink = Localization.t(k);
                        if(k == sharetxtlink) sharetxtlink = null;
                    }
                    Debug.Log("facebookButtonTween1 click");
                    PumpkinSocial.instance.postFacebook(Localization.t(shareTxt, shareTxtParams), sharetxtlink, shareImage);
                    GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_CLICK1);
                });
            }
            

        }
        // This runs whether or not sharing is enabled, so a disabled button stays left of its
        // place.
        fb_btn.x = MovieClipLayoutUtils.getSrcX(fb_btn);
        fb_btn.x -= (fb_btn.width + 10);
        return ret;
    }

    public static bool twitterButtonRight(MovieClip tw_btn, string shareTxt = null, Dictionary<string, object> shareTxtParams = null, Texture2D shareImage = null, bool bindButton = true) {
        shareTxtParams = addLinkLocalParams(shareTxtParams);

        Tweener.removeTweens(tw_btn);
        bool ret = GameConfigComponent.instance.gameConfig.enableTwitterShare && PumpkinSocial.instance.isFacebookAvailable;
        if(ret) {
            
            Tweener.addTween(tw_btn, Tweener.Hash("x", MovieClipLayoutUtils.getSrcX(tw_btn), "time", 2.75f, "transition", pumpkin.tweener.Tweener.TransitionType.easeOutBounce, "delay", 2.5f))
                .OnStart(()=>{
                    GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_SLIDE1);
                });

            if(bindButton && !string.IsNullOrEmpty(shareTxt)) {
                tw_btn.removeAllEventListeners(MouseEvent.CLICK);
                tw_btn.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
                tw_btn.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);

                ScreenUtils.createButton(tw_btn, (e) => {
                    ButtonUtils.bounceAnim(tw_btn);
                    Debug.Log("twitterButtonRight click");
                    PumpkinSocial.instance.postTwitter(Localization.t(shareTxt, shareTxtParams), shareImage);
                    GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_CLICK1);
                });
            }
            

        }
        tw_btn.x = MovieClipLayoutUtils.getSrcX(tw_btn);
        tw_btn.x -= (tw_btn.width + 10);
        return ret;
    }

    public static Dictionary<string, object> addLinkLocalParams(Dictionary<string, object> shareTxtParams) {
        // Creates a dictionary when given null; any existing buildName or appVersion entries are
        // overwritten.
        if(shareTxtParams == null) {
            shareTxtParams = new Dictionary<string, object>();
        }
        shareTxtParams["buildName"] = BuildInfoBehaviour.buildName;
        shareTxtParams["appVersion"] = BuildInfoBehaviour.buildVersion;
        return shareTxtParams;
    }

    public static void levelInfoButtonRightTween(MovieClip btn, float delay) {

        Tweener.removeTweens(btn);
        // Uses the caller's delay but the same timing, ease, slide sound and left offset as the
        // share buttons.
        Tweener.addTween(btn, Tweener.Hash("x", MovieClipLayoutUtils.getSrcX(btn), "time", 2.75f, "transition", pumpkin.tweener.Tweener.TransitionType.easeOutBounce, "delay", delay))
            .OnStart(()=>{
                GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_SLIDE1);
            });
        
        btn.x = MovieClipLayoutUtils.getSrcX(btn);
        btn.x -= (btn.width + 10);
    }
}
