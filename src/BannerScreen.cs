/*
 * Shows a promotional banner, loaded from the SWF named by bannerTrigger, as a modal screen on the
 * overlay stage. onActive builds the clip, wires its optional close and action buttons and the
 * fade backdrop, slides the "inner" clip into place and records startTime. Those handlers ask
 * CongaUIController to close the modal and log analytics with the time shown. onClose fades and
 * tweens the clip away, and both paths end in implDestroy.
 */
using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.ui;
using pumpkin.swf;
using pumpkin.analytics;


public class BannerScreen : CongaUIScreen
{
    public BannerEntryVO bannerTrigger;
    /// <summary>
    /// Time.time at presentation; analytics "t" is measured from it, e.g. shown at 12.0 and closed
    /// at 15.5 gives t = 3.5.
    /// </summary>
    public float startTime;

    public BannerScreen () : base ()
    {
    }
    
    public override void onActive ()
    {
        localFadeIn ( null, 0.7f );
        localScreenFade.addEventListener ( MouseEvent.CLICK, onBannerClose );
        
        // Drops a clip left from an earlier activation so only one banner clip sits on the stage.
        if ( screen != null && screen.parent != null )
        {
            screen.parent.removeChild ( screen );
        }
        
        MovieClipPlayer.preloadSWF ( GameConstants.SHARED_FONTS_SWF );
        MovieClipPlayer.preloadSWF ( GameConstants.SHARED_UI_SWF );
        screen = new MovieClip ( bannerTrigger.swfBannerUri );
        MovieClipOverlayCameraBehaviour.instance.stage.addChild ( screen );
        inner = screen.getChildByName< MovieClip > ( "inner" );
            
        // Without an "inner" clip nothing can be animated, so the banner is closed at once;
        // onClose handles this case in its inner == null branch.
        if ( inner == null )
        {
            onBannerClose ( null );
            return;
        }
        
        mcl = screen.movieClipLayout;
        MovieClipLayoutUtils.cacheScreenOriginalProps ( inner );
        
        MovieClip closeBtn = inner.getChildByName<MovieClip>("close_btn");
        
        if ( closeBtn != null )
        {
            pumpkin.ui.ScreenUtils.createButton ( closeBtn, onBannerClose );
        }
        
        MovieClip actionBtn = inner.getChildByName<MovieClip>("action_btn");

        if ( actionBtn != null )
        {
            pumpkin.ui.ScreenUtils.createButton ( actionBtn, onActionClick );
        }
        
        Tweener.removeTweens ( inner );
        // The tween's target y is read from inner.y before the clip is moved off-screen, so the
        // clip rises from below back to its authored position; reversing these steps would tween
        // to the off-screen spot. With Screen.height 768 and localScreenSize.y 100 it starts at y
        // = 868.
        Tweener.addTween ( inner, Tweener.Hash ( "y", inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeInElastic, "delay", 0 ) );
        inner.y = UnityEngine.Screen.height + mcl.localScreenSize.y;
        inner.alpha = 1;
        screen.visible = true;
        startTime = Time.time;
        Analytics.track ( GameConstants.TRACK_BANNER_PRESENT, Tweener.Hash ( "id", bannerTrigger.id ) );
    }
    
    public override void onClose ()
    {
        // Both this fade callback and the tween's OnComplete call implDestroy; the screen == null
        // guard there makes the second call return early, and !this skips the call once the
        // component is destroyed.
        localFadeOut ( delegate()
        {
            if ( !this )
                return;
            implDestroy ();
        } );
        SwfURI uri = new SwfURI ( bannerTrigger.swfBannerUri );
        
        MovieClipPlayer.unloadSwf ( uri.swf );
        
        // When activation bailed out early there is no clip to tween away, so the clip is taken
        // off the stage and the component is destroyed.
        if ( inner == null )
        {
            if ( screen != null )
            {
                MovieClipOverlayCameraBehaviour.instance.stage.removeChild ( screen );
                screen = null;
            }
            UnityEngine.Object.Destroy ( this );
            return;
        }
        
        Tweener.removeTweens ( inner );
        
        Tweener.addTween ( inner, Tweener.Hash ( "y", UnityEngine.Screen.height + mcl.localScreenSize.y, "alpha", 0, "time", 0.5f, "transition", Tweener.TransitionType.easeInElastic, "delay", 0 ) ).OnComplete (
        delegate()
        {
            if ( !this )
                return;
            implDestroy ();
        } );
    }
    
    public void implDestroy ()
    {
        if ( screen == null )
            return;
        MovieClipOverlayCameraBehaviour.instance.stage.removeChild ( screen );
        screen.visible = false;
        CongaUIController.instance.closeModalScreen ( this );
        UnityEngine.Object.Destroy ( this );
        screen = null;
    }
    
    void onActionClick ( CEvent e )
    {
        CongaUIController.instance.closeModalScreen ( this );
        
        // The external URL wins; the internal one is used only when the external is empty, and
        // nothing is opened when both are empty.
        if ( !string.IsNullOrEmpty ( bannerTrigger.extActionUrl ) )
        {
            CongaUIController.instance.openExternalUrl ( bannerTrigger.extActionUrl );
        }
        else if ( !string.IsNullOrEmpty ( bannerTrigger.intActionUrl ) )
        {
            CongaUIController.instance.openExternalUrl ( bannerTrigger.intActionUrl );
        }
        
        pumpkin.analytics.Analytics.track ( GameConstants.TRACK_BANNER_CLICK, Tweener.Hash ( "id", bannerTrigger.id, "t", Time.time - startTime ) );
    }
    
    void onBannerClose ( CEvent e )
    {
        CongaUIController.instance.closeModalScreen ( this );
        pumpkin.analytics.Analytics.track ( GameConstants.TRACK_BANNER_CLOSE, Tweener.Hash ( "id", bannerTrigger.id, "t", Time.time - startTime ) );
    }
}
