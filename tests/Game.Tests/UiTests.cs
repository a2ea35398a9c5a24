/*
 * Tests the game's UI helpers in isolation, each on a fresh overlay stage instead of a full scene.
 * Each test builds clips from the game's movie clip names, places or sizes them by hand, then
 * drives them with direct method calls, mouse events or engine frames. It then checks positions,
 * scales, text and the config fields the controls are bound to. The font test changes the shared
 * fonts swf in the global cache and unloads it at the end.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.ui;
using Xunit;

public class UiTests : GameTest
{
	/// <summary>
	/// Each call makes a new overlay camera object and returns its stage, giving the test a display
	/// root of its own.
	/// </summary>
	static Stage overlayStage()
	{
		return new GameObject("OverlayCamera").AddComponent<MovieClipOverlayCameraBehaviour>().stage;
	}

	[Fact]
	public void ButtonUtilsFitsALongLabelIntoItsButton()
	{
		MovieClip btn = new MovieClip(GameConstants.MESSAGEBOX1_MC).getChildByName<MovieClip>("ok_btn");
		TextField txt = btn.getChildByName<TextField>("txt");
		txt.text = "A LABEL FAR TOO LONG FOR ITS BUTTON";
		// as MessageBoxScreen fits its buttons
		ButtonUtils.autoFitButtonText(btn, new Vector2(0, -6));
		// After fitting, the label's width lies between 80% and 100% of the field's source width.
		Assert.InRange(txt.getBounds(btn).rect.width, txt.srcWidth * 0.8f, txt.srcWidth);

		// a state change resets the field; the next pointer event fits it again
		txt.text = "OK";
		btn.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_DOWN));
		Assert.Equal(1f, txt.scaleX);
	}

	[Fact]
	public void ScreenAutoDirInteractionManagerMovesFocusAndConfirms()
	{
		MovieClip screen = (MovieClip)overlayStage().addChild(new MovieClip(GameConstants.LEVELINFO_MC));
		MovieClip inner = screen.getChildByName<MovieClip>("inner");
		MovieClip play = place(inner, "play_btn", 500, 600);
		MovieClip fb = place(inner, "fb_btn", 420, 450);
		MovieClip tw = place(inner, "tw_btn", 560, 400);
		place(inner, "back_btn", 50, 50);
		string confirmed = null;
		ScreenUtils.createButton(fb, e => confirmed = "fb_btn");
		// Focus starts on play_btn, and only the listed names take part in moves.
		ScreenAutoDirInteractionManager manager = new ScreenAutoDirInteractionManager(inner, "play_btn", new string[] { "play_btn", "fb_btn", "tw_btn", "back_btn" });
		Assert.Same(play, manager.getCurrentFocus());

		// dir points away from the move: up goes to the better aligned tw_btn, not the nearer fb_btn
		manager.moveInteractionDir(new Vector2(0, 1));
		Assert.Same(tw, manager.getCurrentFocus());
		Assert.Equal(1, tw.numChildren); // its highlight
		manager.moveInteractionDir(new Vector2(1, 0));
		Assert.Same(fb, manager.getCurrentFocus());
		// Moving on takes the highlight off tw_btn.
		Assert.Equal(0, tw.numChildren);
		// Click confirms the focused fb_btn through the handler createButton attached to it.
		manager.click();
		Assert.Equal("fb_btn", confirmed);

		// Once disabled, a move clears the focus instead of moving it.
		manager.enabled = false;
		manager.moveInteractionDir(new Vector2(1, 0));
		Assert.Null(manager.getCurrentFocus());
	}

	static MovieClip place(MovieClip screen, string name, float x, float y)
	{
		MovieClip btn = screen.getChildByName<MovieClip>(name);
		btn.x = x;
		btn.y = y;
		return btn;
	}

	[Fact]
	public void ToggleAndSliderWriteTheSettingTheyAreBoundTo()
	{
		Stage stage = overlayStage();
		GameConfigVO config = new GameConfigVO();
		BtnToggle toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
		toggle.setValueObject(config, "cameraBloomEnabled");
		stage.addChild(toggle);
		MovieClip toggleBtn = toggle.getChildByName<MovieClip>("btn");
		Assert.Equal("ON", toggleBtn.getChildByName<TextField>("txt").text);
		toggleBtn.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
		Assert.False(config.cameraBloomEnabled);
		Assert.Equal("OFF", toggleBtn.getChildByName<TextField>("txt").text);

		BtnSlider slider = new BtnSlider(GameConstants.SETTINGS_SLIDER_MC);
		// the art: a track 200 wide and a handle 40 wide
		slider.getChildByName<MovieClip>("slider").graphics.drawSolidRectangle(Color.white, 0, 0, 200, 10);
		MovieClip handle = slider.getChildByName<MovieClip>("btn");
		handle.graphics.drawSolidRectangle(Color.white, -20, -20, 40, 40);
		// Binds qualitySetting to the range 0 to 5; adding the slider to the stage places the
		// handle for the config's current value.
		slider.setValueObject(config, "qualitySetting", 0, 5);
		stage.addChild(slider);
		// quality 3 of 0..5 on the track from 20, 160 long
		Assert.Equal(116f, handle.x);

		handle.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_DOWN));
		EngineHost.SetMousePosition(new Vector3(100, 0, 0));
		EngineHost.RunFrame();
		stage.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_MOVE));
		// With the pointer at x 100 the handle is 80 along the 160 track, half the range of 5, and
		// the slider sets quality 2 and shows it on the handle.
		Assert.Equal(2, config.qualitySetting);
		Assert.Equal("2", handle.getChildByName<TextField>("txt").text);
	}

	[Fact]
	public void MovieClipLayoutUtilsGivesThePlaceTheLayoutChose()
	{
		MovieClip screen = (MovieClip)overlayStage().addChild(new MovieClip(GameConstants.LEVEL_UP_MC));
		MovieClip inner = screen.getChildByName<MovieClip>("inner");
		MovieClip title = inner.getChildByName<MovieClip>("up_title_mc");
		// the library lays the title out for this screen's shape
		inner.addEventListener(LayoutGUIEvent.LAYOUT_GUI, e => { title.y = 80; title.scaleX = 0.5f; });
		// The cache is taken with the layout listener in place, so getSrcY and getScaleX below
		// return the listener's 80 and 0.5, not the values set afterwards.
		MovieClipLayoutUtils.cacheScreenOriginalProps(inner);

		// LevelUpScreen drops the title in from above, back to where the layout put it
		title.y = -1000;
		title.scaleX = 1;
		Assert.Equal(80f, MovieClipLayoutUtils.getSrcY(title));
		Assert.Equal(0.5f, MovieClipLayoutUtils.getScaleX(title));

		MovieClip loose = new MovieClip();
		loose.y = 7;
		// A clip that was never cached falls back to its current y.
		Assert.Equal(7f, MovieClipLayoutUtils.getSrcY(loose));
	}

	[Fact]
	public void GameFontPatchesBehaviourPatchesTheFontWidths()
	{
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		SwfAssetContext fonts = MovieClipPlayer.getGlobalContextCache()[GameConstants.SHARED_FONTS_SWF];
		// the font the swf exports, drawn at resolution scale 2
		BitmapFontAssetInfo font = new BitmapFontAssetInfo { className = "Font1", assetContext = fonts, spaceWidth = 4 };
		font.characters['1'] = new BitmapCharInfo { charWidth = 10 };
		font.characters['2'] = new BitmapCharInfo { charWidth = 11 };
		fonts.exports[1] = font;
		fonts.globalResolutionScale = 2;
		GameFontPatchesBehaviour patches = new GameObject("FontPatches").AddComponent<GameFontPatchesBehaviour>();
		patches.applyOnStart = true;
		EngineHost.RunFrame();
		// At scale 2 the patch sets '1' from 10 to 8, leaves '2' at 11, widens the space from 4 to
		// 5 and keeps the unpatched 10 in defaultAdvances.
		Assert.Equal(8f, font.characters['1'].charWidth);
		Assert.Equal(11f, font.characters['2'].charWidth);
		Assert.Equal(5f, font.spaceWidth);
		Assert.Equal(10f, patches.fontPatches["Font1"].defaultAdvances['1']);

		// drawn at scale 4 the widths are halved, the space is not
		fonts.globalResolutionScale = 4;
		// Applying again at scale 4 gives '1' a width of 4, while the space stays 5.
		patches.applyAll();
		Assert.Equal(4f, font.characters['1'].charWidth);
		Assert.Equal(5f, font.spaceWidth);
		// The swf is unloaded since this test changed its font exports in the global cache.
		MovieClipPlayer.unloadSwf(GameConstants.SHARED_FONTS_SWF);
	}
}
