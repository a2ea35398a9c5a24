/*
 * Popup shown over the snake's head. It stays hidden until ShowNoTweenIn, Show or ShowFixedScale
 * moves it to the current head, turns the renderer on and starts a tween. OnHide, at the end of
 * the tween, turns the renderer off again. While visible, Update keeps it on the head when
 * followHead is set and redraws the static clip while done is false. Every show method returns
 * without effect when there is no current head.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

public class IGPlayerConfirmFollow : MonoBehaviour {
    StaticMovieClipBehaviour mcb;
    public bool followHead = true;
    public bool fadeOut = true;
    SnakeController m_SnakeController;
    /// <summary>
    /// False while a popup is animating; Update redraws the static clip only then.
    /// </summary>
    protected bool done = true;
    
    void Awake() {
        this.m_SnakeController = SnakeController.instance;
        this.mcb = gameObject.GetComponentInChildren<StaticMovieClipBehaviour>();
        // Hidden from the start; Update treats the renderer's enabled state as the visibility
        // flag.
        this.mcb.renderer.enabled = false;
    }

    void Update() {
        if (!this.mcb.renderer.enabled) {
            return;
        }
        if (this.followHead == true && this.m_SnakeController.currentHead) {
            this.transform.position = this.m_SnakeController.currentHead.transform.position;
        }
        if (!done) {
            this.mcb.renderFrame();
        }
    }

    public void ShowNoTweenIn() {
        if (!this.m_SnakeController.currentHead) {
            return;
        }
        this.transform.position = this.m_SnakeController.currentHead.transform.position;
        done = false;
        this.mcb.renderer.enabled = true;
        // alpha is reset to 1 so a popup shown again mid-fade starts fully visible.
        this.mcb.movieClip.gotoAndPlay(1); // ensure labels get trigger per instance (frame isn't new, but the swf gets priority.
        this.mcb.movieClip.alpha = 1;
        // Holds for 1.5 s at full alpha, then fades out and hides.
        pumpkin.tweener.Tweener.addTween( this.mcb.movieClip, pumpkin.tweener.Tweener.Hash( "delay", 1.5f, "alpha", 0 ) ).OnComplete(delegate() {
            this.OnHide();
        });
    }

    public void Show(int comboAmount) {
        if (!this.m_SnakeController.currentHead) {
            return;
        }
        done = false;

        this.transform.position = this.m_SnakeController.currentHead.transform.position;
        this.mcb.renderer.enabled = true;
        // When child 0 yields no TextField, the popup shows without its text being updated.
        TextField scoreText = this.mcb.movieClip.getChildAt<TextField>(0);
        if (scoreText != null) {
            scoreText.text = "+" + comboAmount;
        }
        float maxScale = 0.8f;
        // Scale grows by 0.2 per combo point from a base of 0.2 and stops at 0.8. Combo 1 gives
        // 0.4, combo 2 gives 0.6, and combo 3 or more gives 0.8.
        float toScale = 0.2f + comboAmount * 0.2f;
        if (toScale > maxScale) {
            toScale = maxScale;
        }
        this.mcb.movieClip.scaleX = 0;
        this.mcb.movieClip.scaleY = 0;
        // Pops from zero scale to toScale in 0.29 s. Then both fadeOut branches wait 0.5 s, fade
        // alpha to 0 and hide.
        pumpkin.tweener.Tweener.addTween(this.mcb.movieClip, pumpkin.tweener.Tweener.Hash("alpha", 1, "time", 00.29f, "scaleX", toScale, "scaleY", toScale)).OnComplete(delegate() {
            if (this.fadeOut) {
               pumpkin.tweener.Tweener.addTween(this.mcb.movieClip, pumpkin.tweener.Tweener.Hash("delay", 0.50f, "alpha", 0)).OnComplete(delegate() {
                   this.OnHide();
                });
            }
            else {
                pumpkin.tweener.Tweener.addTween(this.mcb.movieClip, pumpkin.tweener.Tweener.Hash("delay", 0.50f, "alpha", 0)).OnComplete(delegate() {
                    this.OnHide();
                });
            }
        });
    }

    /// <summary>
    /// Same sequence as Show, with the target scale taken from scaleFactor instead of the combo
    /// count.
    /// </summary>
    public void ShowFixedScale(int comboAmount, float scaleFactor = 1) {
        if (!this.m_SnakeController.currentHead) {
            return;
        }
        done = false;

        this.transform.position = this.m_SnakeController.currentHead.transform.position;
        this.mcb.renderer.enabled = true;
        TextField scoreText = this.mcb.movieClip.getChildAt<TextField>(0);
        if (scoreText != null) {
            scoreText.text = "+" + comboAmount;
        }
        this.mcb.movieClip.scaleX = 0;
        this.mcb.movieClip.scaleY = 0;
        pumpkin.tweener.Tweener.addTween(this.mcb.movieClip, pumpkin.tweener.Tweener.Hash("alpha", 1, "time", 00.29f, "scaleX", scaleFactor, "scaleY", scaleFactor)).OnComplete(delegate() {
            if (this.fadeOut) {
                pumpkin.tweener.Tweener.addTween(this.mcb.movieClip, pumpkin.tweener.Tweener.Hash("delay", 0.50f, "alpha", 0)).OnComplete(delegate() {
                    this.OnHide();
                });
            }
            else {
                pumpkin.tweener.Tweener.addTween(this.mcb.movieClip, pumpkin.tweener.Tweener.Hash("delay", 0.50f, "alpha", 0)).OnComplete(delegate() {
                    this.OnHide();
                });
            }
        });
    }

    /// <summary>
    /// Setting done stops the per-frame renderFrame calls.
    /// </summary>
    void OnHide() {
        this.mcb.renderer.enabled = false;
        this.done = true;
    }

}
