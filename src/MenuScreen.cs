/*
 * Runs the main menu: a splash clip, then an intro animation with a skippable opening, and then
 * either the first tutorial level or the map screen. onActive starts the OnPlay coroutine, which
 * waits for the splash logo to stop, then builds the menu clip in playIntro and wires its buttons
 * and timeline events. While the screen is up, an intro-specific sound callback is installed and
 * shared with the SWF player until onClose clears it. Leaving the menu goes through onPlay, where
 * a force-update prompt may come first, or through Update, which reacts to the default interaction
 * input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.text;
using pumpkin.events;
using pumpkin.ui;
using pumpkin.core.text;
using pumpkin.analytics;
using System.Diagnostics;
using pumpkin.swf;
using pumpkin.swf.vm.ops;

public class MenuScreen: CongaUIScreen
{
		/// <summary>
		/// Overlay stage that every clip of this screen is added to and removed from; it is set in
		/// Awake, before any clip is built.
		/// </summary>
		private Stage stage;

		public MenuScreen ()
		{
		}
	
		void Awake ()
		{
				this.stage = MovieClipOverlayCameraBehaviour.instance.stage;
				// Preloading here, ahead of onActive, means the menu and splash SWFs are loaded
				// before the coroutine builds their clips.
				MovieClipPlayer.preloadSWF (GameConstants.MENU_SWF);
				MovieClipPlayer.preloadSWF (GameConstants.UNISWFSPLASH_SWF);
		}

	
		/// <summary>
		/// Coroutine that shows the splash clip and finishes only once its logo has played through
		/// and the clip is off the stage; OnPlay waits on it before building the menu.
		/// </summary>
		IEnumerator playUniSWFSplash ()
		{
				this.screen = new MovieClip (GameConstants.UNISWFSPLASH_MC);
				this.stage.addChild (this.screen);

				MovieClip logo = this.screen.getChildByName<MovieClip> ("logo");
				// With looping off, isPlaying eventually turns false, which ends the wait loop
				// below one frame at a time.
				logo.looping = false;

				while (logo.isPlaying == true) {
						yield return 0;
				}
		
				this.stage.removeChild (this.screen);
		}

		void playIntro ()
		{		
				// Detaches whatever clip this.screen still points to before it is replaced by the
				// menu clip.
				if (this.screen != null && this.screen.parent != null) {
						this.screen.parent.removeChild (this.screen);
						this.screen = null;
				}
				// Maps sound URIs fired by the SWF timeline to game sfx names; a URI that is not
				// in the map, or maps to null, plays nothing.
				PlaySoundOP.customSoundCallback = delegate(string uri, float volume) {
						if (SfxConstants.SFX_INTRO_SFX_MAP.ContainsKey (uri)) {
								string sfx = SfxConstants.SFX_INTRO_SFX_MAP [uri];
								if (sfx != null) {
										GameSoundManager.instance.playSfx (sfx);
								}
						}
				};

				MovieClipPlayer.preloadSWF (GameConstants.SHARED_FONTS_SWF);
				MovieClipPlayer.preloadSWF (GameConstants.SHARED_UI_SWF);

				this.screen = new MovieClip (GameConstants.MENU_MC);
				this.stage.addChild (this.screen);
		
				MovieClip pump_logo = this.screen.getChildByName<MovieClip> ("pump_logo");
				pump_logo.alpha = 0;

				MovieClip btn_close = this.screen.getChildByName<MovieClip> ("btn_close");
				btn_close.visible = true;

				// menuCount is 0 only on the first visit, so the close button starts hidden and
				// fades in on BRAIN_ERADY; on later visits it is visible at once.
				if (GameConfigComponent.instance.menuCount == 0) {
						btn_close.alpha = 0;
				} else {
						btn_close.alpha = 1;
				}
				ScreenUtils.createButton (btn_close, this.onQuitGame);

				MovieClip cp = this.screen.getChildByName<MovieClip> ("cp");
				if (cp != null) {
						cp.alpha = 0;
				}

				pump_logo.addEventListener (MouseEvent.CLICK, this.onLogoClick);
		
				bool introDone = false;
				MovieClip bg5 = this.screen.getChildByName<MovieClip> ("bg5");
				MovieClip bg4 = this.screen.getChildByName<MovieClip> ("bg4");
				MovieClip bottomMc = this.screen.getChildByName<MovieClip> ("bottomMc");
				MovieClip middleMc = this.screen.getChildByName<MovieClip> ("middleMc");		

				// On this timeline event the mist clip stops taking mouse input, so clicks reach
				// what lies under it.
				bg5.addEventListener ("FIX_MIST_MOUSE_CLICKS", delegate(CEvent e) {
					MovieClip mist = bg5.getChildByName<MovieClip> ("mist"); 
					mist.mouseEnabled = false;
				});

				MovieClip bg5inner = bg5.getChildByName<MovieClip> ("inner");		
				// The play button only appears and becomes clickable here, at the end of the
				// intro; introDone then turns off the click-to-skip handler.
				bg5inner.addEventListener ("INTRO_DONE", delegate(CEvent e) {
					MovieClip play_btn = bg5inner.getChildByName<MovieClip> ("play_btn"); 
					play_btn.alpha = 0;
					Tweener.addTween (play_btn, Tweener.Hash ("alpha",1));
					ScreenUtils.createButtonWithLabel (play_btn, Localization.t ("ID_MAINMENU_BTN_PLAY"), this.onPlay);
					introDone = true;
				});

				// Fades in the logo and close button and, after a 3 second delay, the cp clip if
				// the menu has one.
				bg5inner.addEventListener ("BRAIN_ERADY", delegate(CEvent e) {
						if (cp != null) {
							Tweener.addTween (cp, Tweener.Hash ("alpha", 1, "delay", 3));
						}
						Tweener.addTween (pump_logo, Tweener.Hash ("alpha",1));
						Tweener.addTween (btn_close, Tweener.Hash ("alpha",1));
						ButtonUtils.bounceAnim (pump_logo);
				});

				bg5inner.addEventListener ("GRAVE_START", delegate(CEvent e) {
						StartCoroutine("Shake");
				});

				// A click before introDone jumps all five timelines to their "skip" label together
				// so they stay in sync. Example: if bg5 is on frame 40 and "skip" is frame 120, it
				// skips; from frame 120 on, the click is only logged.
				this.screen.addEventListener (MouseEvent.CLICK, delegate(CEvent e) {
						if (introDone == false) {
								if (bg5.currentFrame < bg5.getFrameLabel("skip")) {
										UnityEngine.Debug.Log ("SKIP");
										bg5inner.gotoAndPlay("skip");
										introDone = true;
										bg4.gotoAndPlay("skip");
										bg5.gotoAndPlay("skip");
										bottomMc.gotoAndPlay("skip");
										middleMc.gotoAndPlay("skip");
								} else {
									UnityEngine.Debug.Log ("SKIP ignore");
								}
						}
				});

				CongaUIController.instance.initFade ();

				// Counted after the first-visit check above, so the next call to playIntro sees a
				// non-zero count.
				GameConfigComponent.instance.menuCount++;
		}

		/// <summary>
		/// Kill is skipped inside the editor so the editor process keeps running. A kill skips the
		/// engine's save at quit, so the prefs are saved first.
		/// </summary>
		private void onQuitGame (CEvent e) {
				ButtonUtils.bounceAnim (e.currentTarget as DisplayObject);
				PlayerPrefs.Save();
				if(!UnityEngine.Application.isEditor)
					Process.GetCurrentProcess().Kill();
		}

		private void onPlay (CEvent e) {
				ButtonUtils.bounceAnim (e.currentTarget as DisplayObject);

				// force update check
				if (ManifestDownloaderComponent.instance) {
						ManifestSummaryVO manifestSummary = ManifestDownloaderComponent.instance.currentManifestSummary;
						// When the manifest carries a force-update URL, a message box is shown
						// first; the server message is used if set, otherwise a localized default.
						if (ManifestDownloaderComponent.instance && manifestSummary != null && !String.IsNullOrEmpty (manifestSummary.forceUpdateUrl)) {
								string msg = manifestSummary.forceUpdateMsg;
								if(String.IsNullOrEmpty(msg))
									msg = Localization.t ("ID_MAINMENU_FORCE_UPDATE_MSG");
								MessageBoxScreen msgBox = CongaUIController.instance.showMessageBox (Localization.t ("ID_MAINMENU_FORCE_UPDATE_TITLE"), msg, true, null, Localization.t ("ID_MAINMENU_FORCE_UPDATE_CONFIRM"));
								// The game continues via _onPlay whether or not the user confirms;
								// confirming also opens the update URL.
								msgBox.onCloseEvent = delegate(CongaUIScreen obj) {
										if (msgBox.confirmed) {
												// open url
												CongaUIController.instance.openExternalUrl (manifestSummary.forceUpdateUrl);
										}
										this._onPlay ();
								};
								// Returning here keeps _onPlay from also running right away,
								// before the box closes.
								return;
						} 
				}
				this._onPlay ();
		}

		private void _onPlay ()
		{
				// play the first level of the first town if tut1 was never played
				PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
				LevelProgressVO lvlProgress = playerProgress.getLevelProgressForLevelId ("guzzleville_1_tut_1", false);
				// A missing progress record or a play count of 0 or less sends the player straight
				// into the first level of the first cached town instead of the map.
				if (lvlProgress == null || lvlProgress.playCount <= 0) {					
						CongaUIController.instance.playMapLevel (MapService.instance.cachedTowns [0].levels [0]);
						return;
				}
				
				this.toMapScreen ();
		}

		private void onBrainPoke (CEvent e) {
				ButtonUtils.bounceAnim (e.currentTarget as DisplayObject);
		}

		void toMapScreen ()
		{
				// go to the mapScreen
				CongaUIController.instance.fadeIn (delegate() {
						if (this.screen != null && this.screen.parent != null) {
								this.screen.parent.removeChild (this.screen);
							this.screen = null;
						}
						CongaUIController.instance.mapScreen ();
						CongaUIController.instance.initFade ();
				});
				// The click sound plays at once, without waiting for the fade.
				GameSoundManager.instance.playSfx (SfxConstants.SFX_INTRO_PLAY_CLICK);
		}

		#region override
	
		public override void onActive ()
		{
				StartCoroutine (OnPlay (0.1f));
		}

		/// <summary>
		/// Sets the order of startup: the short delay, then the splash, then the intro clip, and
		/// only after that the fade, layout, sounds and input.
		/// </summary>
		IEnumerator OnPlay (float dlay)
		{
				yield return new WaitForSeconds (dlay);
				yield return StartCoroutine (playUniSWFSplash ());

				this.playIntro ();

				this.screen.visible = true;
				CongaUIController.instance.fadeOut ();
				this.screen.dispatchEvent (new CEvent (LayoutGUIEvent.LAYOUT_GUI));		
				GameSoundManager.instance.playSfx (SfxConstants.SFX_INTRO_FADE_IN);
				GameSoundManager.instance.playMusic (SfxConstants.MUSIC_INTRO);

				this.initDefaultInteraction ();
				Analytics.track (GameConstants.TRACK_SCREEN, Tweener.Hash ("name", "MenuScreen"));
		}

		public override void onClose ()
		{
				this.localFadeOut ();
				// Clearing the callback keeps the intro sound mapping from applying to clips
				// played after the menu.
				PlaySoundOP.customSoundCallback = null;
				if (this.screen != null) {
						this.screen.visible = false;
						this.stage.removeChild (this.screen);
				}
				GameSoundManager.instance.playSfx (SfxConstants.SFX_INTRO_FADE_OUT);
		}

		/// <summary>
		/// Jitters the menu clip around its starting position by a random offset until the
		/// intensity runs out. Example: 10.25 minus 6.005 per second reaches 0 after about 1.7
		/// seconds.
		/// </summary>
		IEnumerator Shake()  {
				float shakeDecay = 6.005f;
				float shakeIntensity = 10.25f; 

				UnityEngine.Vector3 orginalPosition= new UnityEngine.Vector3 (this.screen.x,this.screen.y,0);

				while (shakeIntensity > 0) {
						UnityEngine.Vector3 newPos = orginalPosition+UnityEngine.Random.insideUnitSphere * shakeIntensity; 
						this.screen.x = newPos.x;
						this.screen.y = newPos.y;
						// Decay is scaled by frame time, so the duration does not depend on the
						// frame rate.
						shakeIntensity -= shakeDecay * UnityEngine.Time.deltaTime;
						yield return null;
				}
		}

		public override void Update ()
		{
				base.Update ();
				if (this.interactionManager != null &&
						this.interactionManager.enabled &&
						this.interactionManager.inputDown) {
						// Disabling the interaction manager first means a held input triggers
						// toMapScreen only once.
						this.interactionManager.enabled = false;
						this.toMapScreen ();
				}
		}
		#endregion
		protected void onLogoClick (CEvent e)
		{				
				ButtonUtils.bounceAnim (e.currentTarget as DisplayObject);
				CongaUIController.instance.openExternalUrl ("ID_PUMPKIN_WEBSITE_URL");
		}
}
