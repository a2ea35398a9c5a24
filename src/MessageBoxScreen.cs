/*
 * Modal message box screen that builds its clip on activation, wires OK, cancel and back buttons,
 * and reports the result through confirmed and two one-shot callbacks. Boxes that have a cancel
 * button send OK to onConfirm, which fires onConfirmEvent. Boxes without one send OK to onBack,
 * which fires onCloseEvent. Closing slides the panel off screen and removes the clip once that
 * tween completes.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using pumpkin.events;
using pumpkin.tweener;
using pumpkin.ui;
using pumpkin.swf;
using pumpkin.core.text;

public class MessageBoxScreen : CongaUIScreen
{		
		public string confirmText = "OK";
		/// <summary>
		/// Name of the clip to build; it must be set before onActive runs to take effect.
		/// </summary>
		public string messageBoxMc = GameConstants.MESSAGEBOX1_MC;
		public Action<CongaUIScreen> onCloseEvent, onConfirmEvent;

		MovieClip back_btn;
		MovieClip ok_btn;
		MovieClip cancel_btn;
		/// <summary>
		/// Reset to false in onActive and set by onConfirm or onBack; read it in onCloseEvent to
		/// learn which button closed the box.
		/// </summary>
		public bool confirmed;

		public MessageBoxScreen ()
		{
		}

		#region extends

		public override void onActive ()
		{
				this.localFadeIn (null, 0.7f, true);
				this.confirmed = false;

				MovieClipPlayer.preloadSWF (GameConstants.SHARED_FONTS_SWF);
				MovieClipPlayer.preloadSWF (GameConstants.SHARED_UI_SWF);
			
				this.screen = new MovieClip (this.messageBoxMc);
				MovieClipOverlayCameraBehaviour.instance.stage.addChild (this.screen);
			
				this.inner = this.screen.getChildByName<MovieClip> ("inner");
				this.mcl = this.screen.movieClipLayout;
				MovieClipLayoutUtils.cacheScreenOriginalProps (this.inner);

				this.back_btn = this.inner.getChildByName<MovieClip> ("back_btn");
				this.ok_btn = this.inner.getChildByName<MovieClip> ("ok_btn");
				this.cancel_btn = this.inner.getChildByName<MovieClip> ("cancel_btn");
				if (this.back_btn != null) {
						ScreenUtils.createButtonWithLabel (this.back_btn, "X", this.onBack);
				}
				if (this.cancel_btn != null) {
						// With a cancel button, OK confirms through onConfirm and cancel closes
						// through onBack.
						ScreenUtils.createButtonWithLabel (this.ok_btn, Localization.t (this.confirmText), this.onConfirm);
						ScreenUtils.createButtonWithLabel (this.cancel_btn, "CANCEL", this.onBack);
			
						ButtonUtils.autoFitButtonText (this.ok_btn, new Vector2 (0, -6));
						if (this.cancel_btn.getChildByName<TextField> ("txt") != null) {
								ButtonUtils.autoFitButtonText (this.cancel_btn, new Vector2 (0, -6));
						}
				} else {
						// Without a cancel button, OK goes through onBack, which still sets
						// confirmed to true because the button is named "ok_btn".
						ScreenUtils.createButtonWithLabel (this.ok_btn, Localization.t (this.confirmText), this.onBack);
						ButtonUtils.autoFitButtonText (this.ok_btn, new Vector2 (0, -6));
				}
					
				// Moves the box to the top of its parent so it draws above every other clip.
				this.screen.parent.setChildIndex (this.screen, this.screen.parent.numChildren - 1);
				Tweener.removeTweens (this.inner);
				// The target y is read here, before the line below moves the panel below the
				// screen, so the tween bounces it back to its laid-out position.
				Tweener.addTween (this.inner, Tweener.Hash ("y", this.inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutBounce, "delay", 0)).OnComplete (delegate() {
				});
				this.inner.alpha = 1;
				this.inner.y = UnityEngine.Screen.height + this.mcl.localScreenSize.y;

				this.screen.visible = true;

				this.initDefaultInteraction ("ok_btn");
		}
	
		public override void onClose ()
		{
				// The local copy lets the completion handler remove the clip that was shown at
				// close time, even if this.screen changes before the tween ends.
				MovieClip screenRef = this.screen;
				this.localFadeOut ();
				Tweener.removeTweens (this.inner);
				Tweener.addTween (this.inner, Tweener.Hash ("y", UnityEngine.Screen.height + 10, "alpha", 0, "time", 0.5f, "transition", Tweener.TransitionType.easeOutBounce, "delay", 0)).OnComplete (delegate() {
						screenRef.visible = false;
						MovieClipOverlayCameraBehaviour.instance.stage.removeChild (screenRef);
				});
		}
		#endregion

		public string title {
				set {
						// Reads inner, which onActive assigns, so the title can only be set once
						// the box is active; a clip without title_txt leaves it unchanged.
						TextField titleText = this.inner.getChildByName<TextField> ("title_txt");
						if (titleText == null) {
								return;
						}
						titleText.text = value;
						ButtonUtils.autoFitTextField (titleText);
				}
		}

		public string message {
				set {
						TextField messageText = this.inner.getChildByName<TextField> ("message_txt");
						if (messageText != null) {
								messageText.text = value;
						}
				}
		}

		// override
		public virtual void onConfirm (CEvent e) {
				ButtonUtils.bounceAnim (e.currentTarget as DisplayObject);
				CongaUIController.instance.closeModalScreen (this);
				this.confirmed = true;
				if (this.onConfirmEvent != null) {
						Action<CongaUIScreen> temp = this.onConfirmEvent;
						this.onConfirmEvent = null;
						temp (this);
				}
		}

		private void onBack (CEvent e) {
				ButtonUtils.bounceAnim (e.currentTarget as DisplayObject);
				CongaUIController.instance.closeModalScreen (this);
				// Counts as confirmed only when the clicked button is "ok_btn"; the back and
				// cancel buttons give false.
				this.confirmed = (e.currentTarget as DisplayObject).name == "ok_btn";
				if (this.onCloseEvent != null) {
						this.onCloseEvent (this);
						this.onCloseEvent = null;
				}
		}
	
		private void onSoundToggle (CEvent e) {
				ButtonUtils.bounceAnim (e.currentTarget as DisplayObject);
		}

		/// <summary>
		/// Replaces whatever is inside the icon child with a new clip built from uri; boxes without
		/// an icon child ignore the call.
		/// </summary>
		public void setIcon (string uri)
		{
				MovieClip icon = this.inner.getChildByName<MovieClip> ("icon");
				if (icon == null) {
						return;
				}
				icon.removeAllChildren ();
				icon.addChild (new MovieClip (uri));
		}
}
