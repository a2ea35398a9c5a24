/*
 * Base component for the overlay screens the controller creates. activate and close flip
 * m_ScreenActive; each is guarded so a repeated call does nothing, and each calls the onActive or
 * onClose hook. Update runs only while the screen is active. It drives the interaction manager
 * only when CongaUIController.isTopModal reports this screen on top. In kiosk mode it turns a
 * confirm press into one click on defaultConfirmButton. A screen can also own a black fade sprite,
 * separate from the controller's shared one.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.ui;
using pumpkin.tweener;
using pumpkin.swf;

public class CongaUIScreen : MonoBehaviour
{
    /// <summary>
    /// Root clip, removed from its parent in OnDestroy.
    /// </summary>
    public MovieClip screen;
    public MovieClip inner;
    /// <summary>
    /// setText and setButtonTextAutofit look up fields here, or in inner when this is null.
    /// </summary>
    public MovieClip content;
    public Sprite localScreenFade;
    public MovieClipLayout mcl;
    public ScreenAutoDirInteractionManager interactionManager;
    /// <summary>
    /// Time.timeSinceLevelLoad at the last activate.
    /// </summary>
    protected float m_ActiveTime;
    protected bool m_ScreenActive;
    public DisplayObject defaultConfirmButton;
    public bool closing;
    public bool isDefaultConfirmButtonAvailable = true;
    /// <summary>
    /// Update frames to skip before the interaction manager runs again; close sets it to 3.
    /// </summary>
    int m_InteractionDelayUpdate = 0;

    /// <summary>
    /// Detaches the local fade and the root clip from their display parents, then purges dynamic
    /// materials through TextureManager.
    /// </summary>
    void OnDestroy()
    {
        if (this.localScreenFade != null)
        {
            if (this.localScreenFade.parent != null)
            {
                this.localScreenFade.parent.removeChild(this.localScreenFade);
            }
        }

        if (this.screen != null)
        {
            if (this.screen.parent != null)
            {
                this.screen.parent.removeChild(this.screen);
            }
        }
        TextureManager.instance.purgeDynamicMaterials(0, false);
    }

    public virtual void onActive()
    {
    }

    /// <summary>
    /// Builds the interaction manager over inner, optionally naming the default button, and enables
    /// it.
    /// </summary>
    public void initDefaultInteraction(string defaultBtnName = null)
    {
        this.interactionManager = new ScreenAutoDirInteractionManager(this.inner, defaultBtnName);
        this.interactionManager.enabled = true;
    }

    public bool screenActive
    {
        get
        {
            return this.m_ScreenActive;
        }
    }

    /// <summary>
    /// A second activate on an active screen only logs; onActive runs again only after a close, as
    /// addModalScreen does.
    /// </summary>
    public void activate()
    {
        if (this.m_ScreenActive)
        {
            Debug.Log(string.Empty + this + ".activate() already active");
            return;
        }
        this.m_ScreenActive = true;
        this.m_ActiveTime = Time.timeSinceLevelLoad;
        this.onActive();
    }

    /// <summary>
    /// Because Update returns early while the screen is inactive, the three-frame delay set here
    /// counts down only after the next activate. The first three active Updates then skip the
    /// interaction manager.
    /// </summary>
    public virtual void close()
    {
        if (!this.m_ScreenActive)
        {
            return;
        }

        if (this.interactionManager != null)
        {
            this.interactionManager.enabled = false;
        }

        this.m_InteractionDelayUpdate = 3;
        this.m_ScreenActive = false;
        onClose();
    }

    /// <summary>
    /// Sets closing on the first call; later calls return at once.
    /// </summary>
    public virtual void onClose()
    {
        if (this.closing)
        {
            return;
        }
        this.closing = true;
    }

    /// <summary>
    /// A missing text field is ignored.
    /// </summary>
    public void setText(string fieldName, string val)
    {
        MovieClip parentMc = this.content;
        if (parentMc == null)
        {
            parentMc = this.inner;
        }

        TextField obj = parentMc.getChildByName<TextField>(fieldName);
        if (obj != null)
        {
            obj.text = val;
        }

    }

    /// <summary>
    /// Performs the same lookup and assignment as setText.
    /// </summary>
    public void setButtonTextAutofit(string fieldName, string val)
    {
        MovieClip parentMc = this.content;
        if (parentMc == null)
        {
            parentMc = this.inner;
        }

        TextField obj = parentMc.getChildByName<TextField>(fieldName);
        if (obj != null)
        {
            obj.text = val;
        }
    }

    /// <summary>
    /// Returns at once if the fade already exists. The sprite is named after the concrete screen
    /// type and starts hidden at alpha 0, whereas the controller's fade is created at alpha 1.
    /// </summary>
    protected void _createLocalFade()
    {
        if (this.localScreenFade != null)
        {
            return;
        }

        this.localScreenFade = new Sprite();
        this.localScreenFade.name = "LocalFade_" + GetType().Name;
        this.localScreenFade.graphics.drawSolidRectangle(Color.black, 0, 0, Screen.width * 10, Screen.height * 10);
        MovieClipOverlayCameraBehaviour.instance.stage.addChild(this.localScreenFade);
        this.localScreenFade.visible = false;
        this.localScreenFade.alpha = 0;
    }

    /// <summary>
    /// Shows the local fade at alpha v without a tween and without changing its child order.
    /// </summary>
    public void initLocalFade(float v)
    {
        if (this.localScreenFade == null)
        {
            _createLocalFade();
        }
        this.localScreenFade.alpha = v;
        this.localScreenFade.visible = true;
    }

    /// <summary>
    /// Tweens alpha to the given value over a time of 1 and enables mouse input on the fade. With
    /// bringToFront false, the fade keeps its current depth.
    /// </summary>
    public void localFadeIn(TweenerObj.Callback onComplete = null, float alpha = 1, bool bringToFront = true)
    {
        if (this.localScreenFade == null)
        {
            _createLocalFade();
        }

        if (bringToFront)
        {
            (this.localScreenFade.parent as DisplayObjectContainer).setChildIndex(this.localScreenFade, (this.localScreenFade.parent as DisplayObjectContainer).numChildren - 1);
        }

        this.localScreenFade.visible = true;
        this.localScreenFade.mouseEnabled = true;
        TweenerObj tweenerObj = Tweener.addTween(this.localScreenFade, Tweener.Hash("alpha", alpha, "time", 1));
        if (onComplete != null)
        {
            tweenerObj.OnComplete(onComplete);
        }
    }

    /// <summary>
    /// Does nothing if no local fade was created; mouse input on the fade is turned off before the
    /// tween to 0.
    /// </summary>
    public void localFadeOut(TweenerObj.Callback onComplete = null)
    {
        if (this.localScreenFade == null)
        {
            return;
        }
        this.localScreenFade.mouseEnabled = false;
        TweenerObj tweenerObj = Tweener.addTween(this.localScreenFade, Tweener.Hash("alpha", 0, "time", 1));
        if (onComplete != null)
        {
            this.localScreenFade.visible = false;
            tweenerObj.OnComplete(onComplete);
        }
    }

    public virtual void Update()
    {
        if (!this.m_ScreenActive)
        {
            return;
        }

        if (this.interactionManager != null)
        {
            if (m_InteractionDelayUpdate <= 0)
            {
                // Only the top screen updates interaction, so a screen under a dialog ignores it.
                if (CongaUIController.instance.isTopModal(this))
                {
                    this.interactionManager.update();
                }
            }
            else
            {
                --m_InteractionDelayUpdate;
            }
        }

        // Kiosk confirm works only when an input manager exists and a default button is set and
        // available.
        if (GameConfigVO.instance.kiosMode && PumpkinInputManager.instance)
        {
            if (this.defaultConfirmButton != null && isDefaultConfirmButtonAvailable)
            {
                if (PumpkinInputManager.instance.GetConfirmDown(0))
                {
                    GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);
                    this.defaultConfirmButton.fireEvent(new MouseEvent(MouseEvent.CLICK));
                    // Clearing the reference makes the confirm fire once, until a new button is
                    // assigned.
                    this.defaultConfirmButton = null;
                }
            }
        }
    }
}
