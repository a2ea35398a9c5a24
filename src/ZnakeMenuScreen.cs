using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.ui;
using pumpkin.swf;
using pumpkin.tweener;
using pumpkin.core.text;
using pumpkin.analytics;

/// <summary>
/// The start menu of the snake mode, shown over the level by the HUD once the level is ready. Its
/// round mission (ZnakeSkirmish1Mission) waits until play is pressed; back returns to the map.
/// </summary>
public class ZnakeMenuScreen : CongaUIScreen
{
	MovieClip play_btn;
	MovieClip back_btn;

	void Awake()
	{
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);

		this.screen = new MovieClip(GameConstants.ZNAKE_MENU_MC);
		this.screen.visible = false;
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(this.screen);
		this.inner = this.screen.getChildByName<MovieClip>("inner");
		this.mcl = this.screen.movieClipLayout;

		this.play_btn = this.inner.getChildByName<MovieClip>("play_btn");
		ScreenUtils.createButtonWithLabel(this.play_btn, Localization.t("ID_MAINMENU_BTN_PLAY"), onPlay);

		this.back_btn = this.inner.getChildByName<MovieClip>("back_btn");
		ScreenUtils.createButtonWithLabel(this.back_btn, "X", onBack);
	}

	public override void onActive()
	{
		this.screen.parent.setChildIndex(this.screen, this.screen.parent.numChildren - 1);
		this.screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));

		Tweener.removeTweens(this.inner);
		this.inner.alpha = 0;
		Tweener.addTween(this.inner, Tweener.Hash("alpha", 1, "time", 0.5f));
		this.screen.visible = true;

		initDefaultInteraction("play_btn");
		this.defaultConfirmButton = this.play_btn;

		Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", "ZnakeMenuScreen"));
	}

	public override void onClose()
	{
		Tweener.removeTweens(this.inner);
		Tweener.addTween(this.inner, Tweener.Hash("alpha", 0, "time", 0.25f)).OnComplete(delegate()
		{
			this.screen.visible = false;
		});
	}

	/// <summary>
	/// Starts the round: the waiting mission is let go and the menu closes.
	/// </summary>
	private void onPlay(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_PLAY_LEVEL_CLICK);

		ZnakeSkirmish1Mission mission = (ZnakeSkirmish1Mission)FindObjectOfType(typeof(ZnakeSkirmish1Mission));
		if (mission != null)
		{
			mission.ready = true;
		}
		else
		{
			Debug.LogWarning("ZnakeMenuScreen: no ZnakeSkirmish1Mission to start");
		}

		CongaUIController.instance.setActiveScreen(null);
	}

	private void onBack(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
		CongaUIController.instance.backToMapScreen();
	}
}
