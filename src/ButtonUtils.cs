/*
 * Helpers that animate and fit the text of UI movie clips. bounceAnim shrinks a clip to 90% of its
 * resting scale and tweens it back with an elastic ease. setText, autoFitButtonText and
 * setAutoFitButtonText write or find a label and pass it to autoFitTextField, which shrinks the
 * label when its text is wider than the label's source width. ButtonState cycles a label through a
 * list, with the index saved in PlayerPrefs, and buttonLabelWithPrefsState wires one to a button
 * click. dropIn and fadeIn start tweens that bring a clip back from below the screen or from
 * transparent.
 */
using UnityEngine;
using System;

using pumpkin.tweener;
using pumpkin.events;
using pumpkin.text;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.ui;
using pumpkin.core.text;

public class ButtonUtils {

    
    /// <summary>
    /// A restoreScale of -1 (the default) makes it look up the resting scale. It tries the layout's
    /// original props, then the clip's original props, or, when there is no layout, the cached
    /// source scale. Unnamed clips and failed lookups keep 1. Example: a resting scale of 2 starts
    /// the clip at 1.8 and tweens it back to 2.
    /// </summary>
    public static TweenerObj bounceAnim(DisplayObject mc, float restoreScale = -1) {

        float scaleX = 1;
        float scaleY = 1;

        if(restoreScale == -1) {
            if(mc.name != null && mc.name.Length > 0) {
                MovieClipLayout mcl = mc.getMovieClipLayoutFromChild();
                if(mcl != null) {
                    MovieClipLayout.PropsHashtable props = mcl.getLayoutOriginalProps(mc);
                    if(props == null) {
                        props = mcl.getOriginalProps(mc);
                    }
                    if(props != null) {
                        scaleX = props.scaleX;
                        scaleY = props.scaleY;
                    }
                } else if(mc.srcTransformInfo != null) {
                    scaleX = mc.srcTransformInfo.cachedScale.x;
                    scaleY = mc.srcTransformInfo.cachedScale.y;
                }
            }
        } else {
            scaleX = scaleY = restoreScale;
        }

        mc.scaleX = scaleX * 0.9f;
        mc.scaleY = scaleY * 0.9f;
        return Tweener.addTween(mc,Tweener.Hash("scaleY",scaleY,"scaleX",scaleX, "transition", "easeOutElastic"));
    }

    /// <summary>
    /// Logs an error and returns null when the container has no TextField of that name.
    /// </summary>
    public static TextField setText(MovieClip container, string txtName, string str) {
        TextField txt = container.getChildByName<TextField>(txtName);
        if(txt == null) {
            Debug.LogError("Failed to find textfield named '" + txtName + "' in container "+container);
            return null;
        }
        setText(txt,str);
        return txt;
    }

    public static void setText(TextField txt, string str) {

        // Null is written as empty text, so the fit below still runs.
        if(str == null) {
            str = string.Empty;
        }
        
        txt.text = str;
        autoFitTextField(txt, new Vector2(0,0), 0.1f);
    }

    public static void autoFitButtonText(MovieClip btn) {
        autoFitButtonText(btn, Vector2.zero, 0.1f);
    }

    public static void autoFitButtonText(MovieClip btn, Vector2 txtOffset, float scalePadding = 0.1f) {
        
        // Fits once now, then fits again on each of five mouse events; each call to this method
        // adds five more listeners.
        _autoFitButtonText(btn, txtOffset, scalePadding);
        
        btn.addEventListener(MouseEvent.MOUSE_ENTER, (e) => {
            _autoFitButtonText(btn, txtOffset, scalePadding);
        });
        btn.addEventListener(MouseEvent.MOUSE_LEAVE, (e) => {
             _autoFitButtonText(btn, txtOffset, scalePadding);
        });
        btn.addEventListener(MouseEvent.MOUSE_DOWN, (e) => {
             _autoFitButtonText(btn, txtOffset, scalePadding);
        });
        btn.addEventListener(MouseEvent.MOUSE_UP, (e) => {
             _autoFitButtonText(btn, txtOffset, scalePadding);
        });
        btn.addEventListener(MouseEvent.CLICK, (e) => {
             _autoFitButtonText(btn, txtOffset, scalePadding);
        });
    }

    public static void _autoFitButtonText(MovieClip btn, Vector2 txtOffset, float scalePadding = 0) {
        
        TextField txt = btn.getChildByName<TextField>("txt");
        autoFitTextField(txt, txtOffset, scalePadding);

    }

    /// <summary>
    /// Measures the text left-aligned and unclipped at width 1000. If that is wider than the source
    /// width, it scales the field down uniformly and recentres it vertically; otherwise it restores
    /// the source width and a scale of 1. Example: source 100, measured 200, padding 0.1 gives
    /// scaleX 0.45 and width 220.
    /// </summary>
    public static void autoFitTextField(TextField txt, Vector2 txtOffset = default(Vector2), float scalePadding = 0.01f) {
        // Resets to the source transform first, so repeated fits don't compound.
        txt.setTransformInfo(txt.srcTransformInfo);
        TextFormat org_fmt = txt.textFormat.clone();
        TextFormat txtfmt = txt.textFormat;

        txtfmt.align = TextFieldAlign.LEFT;
        txtfmt.charClip = false;
        txt.textFormat = txtfmt;

        float prevW = txt.srcWidth;

        txt.width = 1000;
        float bwidth = txt.getBounds(txt.parent).rect.width;

        if(bwidth > prevW ) {
            txt.scaleX = prevW / bwidth * (1-scalePadding);
            txt.width = prevW * (bwidth/prevW) * (1+scalePadding);
            txt.scaleY = txt.scaleX;

            // This is the vertical centre of the source box; the scaled text's bounds are centred
            // on it before the y offset is added.
            float py = txt.srcTransformInfo.matrix.ty + txt.srcTransformInfo.height / 2;
            txt.y = py - txt.getBounds(txt.parent).rect.height / 2;

            txt.y += txtOffset.y;
        }
        else {
            txt.textFormat = org_fmt;
            txt.width = txt.srcTransformInfo.width;
            txt.scaleX = 1;
        }
        // The original format is put back in both branches, so the left alignment only applies
        // while measuring.
        txt.textFormat = org_fmt;         
    }

    public class ButtonState {
        public MovieClip btn;
        public TextField txt;
        public string[] stateLabels;
        public string prefsName;
        public int defaultValue;

        public void refresh(){
            // The saved index, or defaultValue when nothing is saved, is used directly as the
            // label index.
            int state = PlayerPrefs.GetInt(prefsName, defaultValue);
            txt.text = stateLabels[state];
        }

        public void incState() {
            int state = PlayerPrefs.GetInt(prefsName, defaultValue);
            state++;
            // Wraps past the last label: with three labels, 2 becomes 0.
            if(state >= stateLabels.Length) {
                state = 0;
            }
            PlayerPrefs.SetInt(prefsName, state);
            refresh();
        }
    }

    public static ButtonState buttonLabelWithPrefsState(MovieClip container, string buttonName, string prefsName, int prefDefault, string[] stateLabels, Action<ButtonState> onChange = null) {
        ButtonState state = new ButtonState();

        state.btn = container.getChildByName<MovieClip>(buttonName);
        state.txt = state.btn.getChildByName<TextField>("txt");
        state.prefsName = prefsName;
        state.stateLabels = stateLabels;
        state.defaultValue = prefDefault;
        state.refresh();
        // On click it advances and saves the state, refreshes the label, bounces the button, then
        // passes the same state object to onChange.
        ScreenUtils.createButton(state.btn,(e) => {
            state.incState();
            bounceAnim(state.btn);
            if(onChange != null) {
                onChange(state);
            }
        });

        return state;
    }

    public static void setAutoFitButtonText(MovieClip btn, string text) {
        TextField txt = btn.getChildByName<TextField>("txt");
        // The argument is a localization key, and the fit shifts the label up by 6.
        txt.text = Localization.t(text);
        autoFitTextField(txt, new Vector2(0,-6), 0.1f);
    }

    public static void dropIn(MovieClipLayout mcl, MovieClip mc) {
        Tweener.removeTweens(mc);
        // The tween target captures the current y before the clip is moved to Screen.height plus
        // the layout's local screen height, so the clip tweens back to where it was.
        Tweener.addTween(mc, Tweener.Hash("y",mc.y,"alpha",1,"time",0.75f, "transition", pumpkin.tweener.Tweener.TransitionType.easeOutBounce,"delay",0));
        mc.y = Screen.height + mcl.localScreenSize.y;
        mc.alpha = 1;
    }

    public static void fadeIn(MovieClip mc) {
        // Alpha is zeroed before the one-second tween, so the fade always starts from transparent.
        mc.alpha = 0;
        Tweener.addTween(mc, Tweener.Hash("alpha",1,"time",1,"transition", Tweener.TransitionType.easeInOutQuad));
    }

}
