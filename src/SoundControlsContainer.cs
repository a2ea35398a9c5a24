/*
 * Music and sound-effect toggle buttons. Each click flips the matching SoundManager flag, copies
 * it into the game config, saves prefs, redraws both buttons and sends an analytics event carrying
 * both current flags. The buttons are found and wired when the container is added to the stage, so
 * the handlers rely on that having run.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.analytics;

public class SoundControlsContainer : MovieClip
{
	MovieClip btn_music;
	MovieClip btn_sfx;

	public SoundControlsContainer() {
		addEventListener(CEvent.ADDED_TO_STAGE, onAddedToStage);
	}

	void onAddedToStage(CEvent e) {
		btn_sfx = getChildByName<MovieClip>("btn_sfx");
		btn_music = getChildByName<MovieClip>("btn_music");
		
		btn_sfx.addEventListener(MouseEvent.CLICK, onSfx);
		btn_music.addEventListener(MouseEvent.CLICK, onMusic);

		refreshButtonTxt(); 
	}
	
	void onMusic(CEvent e) {
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject, -1f);
		// SoundManager is flipped first and the config copies its value, so both hold the same
		// flag before saving.
		SoundManager.instance.enableMusic = !SoundManager.instance.enableMusic;
		GameConfigVO.instance.enableMusic = SoundManager.instance.enableMusic;
		GameConfigVO.instance.saveToPrefs();
		refreshButtonTxt();
		
		Analytics.track(GameConstants.TRACK_SOUND_MUTE, Tweener.Hash("sfx", SoundManager.instance.enableSfx, "music", GameConfigVO.instance.enableMusic));
	}
	
	void onSfx(CEvent e) {
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject, -1f);
		SoundManager.instance.enableSfx = !SoundManager.instance.enableSfx;
		GameConfigVO.instance.enableSfx = SoundManager.instance.enableSfx;
		GameConfigVO.instance.saveToPrefs();
		refreshButtonTxt();
		// The sample sound plays only when effects have just been turned on, never when they are
		// switched off.
		if (SoundManager.instance.enableSfx)
			GameSoundManager.instance.playSfx(SfxConstants.SFX_ZOMBIE_GROAN_1, 1f, null);

		Analytics.track(GameConstants.TRACK_SOUND_MUTE, Tweener.Hash("sfx", SoundManager.instance.enableSfx, "music", GameConfigVO.instance.enableMusic));
	}
	
	private void refreshButtonTxt() {		
		// Frame 1 shows the disabled state and frame 2 the enabled one.
		btn_sfx.gotoAndStop(!SoundManager.instance.enableSfx ? 1 : 2);
		btn_music.gotoAndStop(!SoundManager.instance.enableMusic ? 1 : 2);
	}
}
