/*
 * Exercises the developer tools on the menu scene and on bare objects: the console driven through
 * Program.run script lines (frames, key, type, gui) and its command history kept across sessions,
 * console windows, the version label and FPS monitor, display-list dumps and the mouse-over
 * outline, the bitmap font spacing editor, the value-object editor and its files, Steam
 * achievements, house banners, banner and rating providers, and the pause screenshot. What each
 * window draws is read from EngineHost.guiLines, with entries such as "[window] Console" or
 * "label: text". startMenu writes the console setting to prefs before the menu loads, so the game
 * starts with it.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.utils;
using pumpkinBanner;
using UnityEngine;
using Xunit;

/// The developer tools: the console and its option windows, the debug overlays and dumps, achievements,
/// house banners, the ad and rating hooks and screen captures.
public class DevToolsTests : GameTest
{
	static PlayerProgressVO progress { get { return GameConfigComponent.instance.playerProgress; } }

	/// The menu run past its loading screen, with the console setting as saved.
	static void startMenu(bool enableConsole)
	{
		GameConfigVO saved = new GameConfigVO();
		saved.enableConsole = enableConsole;
		saved.saveToPrefs();
		// The command registry is static, so commands registered by an earlier test are cleared
		// before the menu registers them again.
		ConsoleCommands.Commands.Clear();
		Scenes.register();
		EngineHost.LoadScene(GameConstants.LEVEL_MENU);
		// 200 frames take the menu past its loading screen.
		Program.run("frames 200");
	}

	/// Opens the console (Tab) when it is hidden, types a line and submits it.
	static void command(string line)
	{
		open();
		Program.run("type " + line);
		Program.run("gui Submit");
	}

	static void open()
	{
		// Pressing Tab while the console is showing would hide it, so the key is sent only when
		// the console is hidden.
		if (DebugManager.instance.DebugConsole.displayConsole) return;
		Program.run("frames 1");
		Program.run("key Tab");
		Program.run("frames 1");
	}

	static bool shown(string guiLine)
	{
		return EngineHost.guiLines.Contains(guiLine);
	}

	[Fact]
	public void TheSavedSettingTurnsTheConsoleOnItShowsTheLogRunsCommandsAndKeepsThem()
	{
		startMenu(true);
		Program.run("key Tab");
		Debug.Log("a logged line");
		Program.run("frames 1");
		Assert.True(shown("[window] Console"));
		Assert.True(shown("label: a logged line"));

		command("player.coins 500");
		// The command writes to prefs at once, as the fresh load from prefs shows.
		Assert.Equal(500, PlayerProgressVO.loadFrompPrefs().coins);
		Program.run("frames 1");
		// Submitting a command hides the console, which is why command reopens it each time.
		Assert.False(shown("[window] Console"));
		command("player.coins");
		command("perk.addPerk");
		command("player.xplevel 3");
		command("time.scale 0.5");
		open();
		Assert.True(shown("label: player_coins=500"));
		// perk.addPerk given without an argument does not stop the console; the error is printed
		// to the log with the exception message.
		Assert.True(shown("label: perk.addPerk failed: Index was outside the bounds of the array."));
		Assert.Equal(3, progress.xpLevel);
		Assert.Equal(0.5f, Time.timeScale);

		command("unlockAll");
		Program.run("frames 30");
		Assert.True(MapService.instance.getAllLevels().TrueForAll(l => progress.getLevelProgressForLevelId(l.uniqueLevelId, false).isUnlocked));
		Assert.NotNull(CongaUIController.instance.GetComponent<MapScreen>());

		// the newest commands are buttons that put the line back, in the next session too
		GameConfigVO.instance.enableConsole = false;
		GameConfigComponent.instance.OnConsoleChanges();
		Program.run("frames 1");
		// Turning the console off through OnConsoleChanges removes the debug manager altogether.
		Assert.Null(DebugManager.instance);
		GameConfigVO.instance.enableConsole = true;
		GameConfigComponent.instance.OnConsoleChanges();
		open();
		// Pressing a history button copies its line into the input field instead of running it,
		// and the oldest entry, player.coins 500, no longer appears as a button.
		Program.run("gui player.xplevel 3");
		Program.run("frames 1");
		Assert.True(shown("[textfield] player.xplevel 3"));
		Assert.True(shown("[button] unlockAll"));
		Assert.False(shown("[button] player.coins 500"));
	}

	[Fact]
	public void ConsoleWindowsReplayALevelUnlockAndOpenTheRoulette()
	{
		startMenu(true);
		string level = MapService.instance.getAllLevels()[0].uniqueLevelId;
		Program.run("key Tab");
		Program.run("frames 1");
		Assert.True(shown("[window] Level"));
		Assert.True(shown("[window] Dev triggers"));

		// the field offers the id run last time
		PlayerPrefs.SetString("_dev_showLevelUnlockLevelId", level);
		LevelProgressVO played = progress.getLevelProgressForLevelId(level, false);
		// A play count of 3 shows that the replay resets the progress to that of a new level.
		played.playCount = 3;
		Program.run("gui showLevelUnlock");
		Assert.True(shown("[textfield] " + level));
		Program.run("gui run");
		Program.run("frames 40");
		// played again as if new, and unlocked once more on the map
		played = progress.getLevelProgressForLevelId(level, false);
		Assert.Equal(0, played.playCount);
		Assert.True(played.available);
		Assert.NotNull(CongaUIController.instance.GetComponent<MapScreen>());

		Program.run("key Tab");
		Program.run("frames 1");
		Program.run("gui Roulette");
		Program.run("frames 40");
		// The Roulette button loads the gamble scene, with its roulette screen.
		Assert.Equal(GameConstants.LEVEL_GAMBLE, Application.loadedLevelName);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<RoutletteScreen>());
	}

	[Fact]
	public void VersionLabelAndPerformanceSamples()
	{
		new GameObject("Version").AddComponent<BuildVersionDisplayBehaviour>();
		GamePerformanceMonitorBehaviour monitor = new GameObject("Perf").AddComponent<GamePerformanceMonitorBehaviour>();
		GamePerfStats stats = new GamePerfStats("perf", "test", PerfSamppleContext.GamePlay);
		monitor.setPerfContext(stats, false);
		// Sixty-one frames give two FPS samples at the host's 30 fps.
		EngineHost.RunFrames(61);
		Assert.Contains("label: v1.0.0 b1", EngineHost.guiLines);
		Assert.Equal(2, monitor.fpsSamples.Count);
		Assert.Equal(30f, monitor.fpsSamples[1], 3);
		Assert.Equal(30f, stats.averageFps, 3);
		Assert.Equal(0, stats.lagSpikes);

		// a slow frame is a lag spike
		Time.timeScale = 3f;
		EngineHost.RunFrame();
		Assert.Equal(1, stats.lagSpikes);
		Assert.Equal(0.1f, stats.maxLagSpike, 4);
	}

	[Fact]
	public void DisplayListDumpsAndOutlines()
	{
		MovieClipOverlayCameraBehaviour overlay = new GameObject("OverlayCamera").AddComponent<MovieClipOverlayCameraBehaviour>();
		MovieClip screen = (MovieClip)overlay.stage.addChild(new MovieClip("swf/ui/x.swf:Screen"));
		screen.name = "screen";
		Sprite box = (Sprite)screen.addChild(new Sprite());
		box.name = "box";
		box.graphics.drawSolidRectangle(Color.red, 0, 0, 100, 50);
		box.x = 200;
		box.y = 100;

		Assert.Contains("\n  [1] ", MovieClipDebugDraw.dumpHierarchy(overlay.stage));
		string scene = UniSWFSceneDebugger.dumpScene();
		// Only the overlay camera's game object exists, so the dump counts one.
		Assert.StartsWith("<scene version=\"0.0.1\" totalGameObjects=\"1\">", scene);
		Assert.Contains("<MovieClipOverlayCameraBehaviour name=\"OverlayCamera\">", scene);
		Assert.Contains("<Sprite name=\"box\">", scene);
		Assert.Contains("</vertices>", scene);
		Assert.EndsWith("</scene>\n", scene);

		// the object under the mouse is outlined and described
		UniSWFVisualDebugger debugger = overlay.gameObject.AddComponent<UniSWFVisualDebugger>();
		// Mouse y is measured from the bottom of the 768-pixel-high screen, so this point lies 120
		// from the top and 220 across, inside the box at 200..300 by 100..150.
		EngineHost.SetMousePosition(new Vector3(220, 768 - 120, 0));
		EngineHost.RunFrames(2);
		Assert.Same(box, debugger.underMouseInfo);
		Assert.StartsWith("label: ", EngineHost.guiLines[0]);
		Assert.Contains(" x:200, y:100, width:100, height:50", EngineHost.guiLines[0]);
		// The outline adds one child to the box under the mouse.
		Assert.Equal(1, box.numChildren);

		MovieClipDebugDraw.drawBounds(screen);
		// drawBounds adds its debug sprite as the last child of the clip.
		Assert.IsType<MovieClipDebugDraw.DebugDrawSprite>(screen.getChildAt(screen.numChildren - 1));
	}

	[Fact]
	public void BitmapFontSpacingEditorPatchesAFontsCharacterWidths()
	{
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		SwfAssetContext fonts = MovieClipPlayer.getGlobalContextCache()[GameConstants.SHARED_FONTS_SWF];
		BitmapFontAssetInfo font = new BitmapFontAssetInfo { className = "Font1", assetContext = fonts, spaceWidth = 4 };
		font.characters['a'] = new BitmapCharInfo { charWidth = 10 };
		// Puts the font into the shared font context's exports at index 1, so the editor lists it
		// as "1 Font1".
		fonts.exports[1] = font;
		new GameObject("FontPatches").AddComponent<GameFontPatchesBehaviour>();
		UniSWFBitmapFontSpacingEditor editor = new GameObject("FontEditor").AddComponent<UniSWFBitmapFontSpacingEditor>();
		try
		{
			EngineHost.RunFrame();
			Assert.Contains("[button] [False] 1 Font1", EngineHost.guiLines);
			EngineHost.PressGuiButton("[False] 1 Font1");
			EngineHost.RunFrame();
			EngineHost.TypeText("a");
			EngineHost.RunFrame();
			EngineHost.PressGuiButton("applyKerning");
			EngineHost.RunFrame();
			Assert.Equal("a", editor.txt.text);
			// Typing "a" and applying takes the width of the 'a' glyph, 10, into the patch, and
			// also uses it as the space width in place of the font's 4.
			Assert.Equal(10f, editor.currentPatch.charWidths['a']);
			Assert.Equal(10f, editor.currentPatch.spaceWidth);
		}
		finally
		{
			// The global context cache outlives the test, so the font swf is unloaded even if an
			// assertion fails.
			MovieClipPlayer.unloadSwf(GameConstants.SHARED_FONTS_SWF);
		}
	}

	/// A value object edited through the IMGUI editor, saved to a file and read back both ways.
	class EditorHost : MonoBehaviour
	{
		public LevelProgressVO vo = new LevelProgressVO();

		/// <summary>
		/// Builds a new editor on each GUI pass; the edits go straight into vo.
		/// </summary>
		void OnGUI()
		{
			new ValueObjectModelGUIEditor().handleEditModelGUI(vo);
		}
	}

	[Fact]
	public void ValueObjectEditedSavedAndLoaded()
	{
		EditorHost host = new GameObject("Editor").AddComponent<EditorHost>();
		EngineHost.RunFrame();
		Assert.Contains("label: levelId", EngineHost.guiLines);
		// The typed text goes into the first text field the editor draws, which is levelId.
		EngineHost.TypeText("town_2");
		EngineHost.RunFrame();
		Assert.Equal("town_2", host.vo.levelId);

		string file = System.IO.Path.Combine(dataPath, "vo.json");
		ValueObjectFileUtils.setPlayerFile(file, host.vo);
		Assert.Equal("town_2", ValueObjectFileUtils.getPlayerFile<LevelProgressVO>(file).levelId);
		// Reads the file back through both the generic overload and the Type overload.
		Assert.Equal("town_2", ((LevelProgressVO)ValueObjectFileUtils.getPlayerFile(file, null, typeof(LevelProgressVO))).levelId);
		System.IO.File.WriteAllText(file, "{ broken");
		// An unreadable file gives null rather than an exception.
		Assert.Null(ValueObjectFileUtils.getPlayerFile<LevelProgressVO>(file));
	}

	[Fact]
	public void WallHitsUnlockTheirAchievementThroughSteamAndTheProgressResetClearsIt()
	{
		string id = GameConstants.ACHIEVEMENT_HIT_X_WALLS_1;
		startMenu(false);
		Assert.True(SteamManager.Initialized);
		AchievementManager.instance.gameStart();
		// Hits the wall exactly the number of times the first wall achievement needs.
		for (int i = 0; i < GameConstants.ACHIEVEMENT_HIT_X_WALLS_TOTALS[0]; i++) AchievementManager.instance.notifyHitWall();
		// The test expects the achievement to be set between frame 290 (15 × 19 + 5) and frame 305
		// after the hits, not at once.
		EngineHost.RunFrames(15 * 19 + 5);
		bool achieved;
		Steamworks.SteamUserStats.GetAchievement(id, out achieved);
		Assert.False(achieved);
		EngineHost.RunFrames(15);
		Steamworks.SteamUserStats.GetAchievement(id, out achieved);
		Assert.True(achieved);

		CongaUIController.instance.showSettingScreen();
		EngineHost.RunFrame();
		find<TextField>(t => t.text == "RESET PROGRESS").parent.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
		// The reset asks twice, and each box's ok button is clicked after 30 frames.
		for (int i = 0; i < 2; i++)
		{
			EngineHost.RunFrames(30);
			CongaUIController.instance.messageBoxInstance.inner.getChildByName<MovieClip>("ok_btn").dispatchEvent(new MouseEvent(MouseEvent.CLICK));
		}
		Steamworks.SteamUserStats.GetAchievement(id, out achieved);
		// Resetting progress also clears the Steam achievement.
		Assert.False(achieved);
	}

	[Fact]
	public void TheMapShowsEachHouseBannerWhoseConditionsHoldOnce()
	{
		startMenu(true);
		GameConfigComponent.instance.appStartTime = -60;
		List<string> seen = new List<string>();
		// Loads the map three times; each banner whose conditions hold is shown only once, so the
		// third load has none.
		for (int i = 0; i < 3; i++)
		{
			CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, new MenuOptionsVO("map"));
			EngineHost.RunFrames(40);
			BannerScreen banner = BannerManager.instance.currentBanner;
			seen.Add(banner ? banner.bannerTrigger.id : null);
			// The banner's clip must be in the display list, not only referenced by the manager.
			if (banner) Assert.Same(banner.screen, find<MovieClip>(m => m == banner.screen));
		}
		Assert.Equal(new List<string> { "perk_offer", "coins_offer", null }, seen);

		// dev.resetBanners forgets which banners were shown; once bullet_time_1 is owned, the test
		// expects the coins offer instead of the perk offer.
		command("dev.resetBanners");
		progress.offsetPurchaseItem("bullet_time_1", 1);
		CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, new MenuOptionsVO("map"));
		EngineHost.RunFrames(40);
		Assert.Equal("coins_offer", BannerManager.instance.currentBanner.bannerTrigger.id);
	}

	/// <summary>
	/// A single test object plays both the banner provider and the rating provider, and records
	/// what it receives.
	/// </summary>
	class Provider : IBannerProvider, ISimpleAppRatingProvider
	{
		public bool bannerVisible { get; set; }
		public BannerLayout layout { get; set; }
		public BannerOptions options;
		public int events;
		public void initBanner(BannerOptions options) { this.options = options; }
		public void shutdown() { }
		public bool isAppRatingAvailable { get { return true; } }
		public void notifyDidSignificantEvent(bool allowRating) { events++; }
	}

	[Fact]
	public void BannerAndRatingHooksWithAndWithoutAProvider()
	{
		GameObject go = new GameObject("Ads");
		go.AddComponent<PumpkinBannerComponent>();
		go.AddComponent<PumpkinAppRatingComponent>();
		go.AddComponent<TestBanner>();
		go.AddComponent<TestAppRating>();
		EngineHost.PressGuiButton("Show");
		EngineHost.RunFrame();
		// With no provider set, the banner reports itself unsupported and the test UI shows "Not
		// supported".
		Assert.False(PumpkinBanner.instance.isBannerSupported);
		Assert.False(PumpkinBanner.instance.bannerVisible);
		Assert.Contains("label: Not supported", EngineHost.guiLines);

		Provider provider = new Provider();
		PumpkinBanner.instance.setBannerProviderImpl(provider);
		PumpkinAppRating.instance.appRatiginProvider = provider;
		EngineHost.PressGuiButton("Show");
		EngineHost.PressGuiButton("TopRight");
		EngineHost.RunFrame();
		Assert.True(provider.bannerVisible);
		// The TopRight button sets the layout on the provider itself.
		Assert.Equal(BannerLayout.TopRight, provider.layout);
		Assert.Contains("[button] rateApp", EngineHost.guiLines);
		PumpkinAppRating.instance.notifyDidSignificantEvent(true);
		Assert.Equal(1, provider.events);
	}

	[Fact]
	public void PauseScreenshotCapturesTheScreenAfterTheFrame()
	{
		PauseScreen pause = new GameObject("Pause").AddComponent<PauseScreen>();
		Texture2D shot = null;
		// The capture is delivered only at the end of the frame, so shot is still null before
		// RunFrame.
		pause.takeScreenshot().onComplete += r => shot = r.frames[0];
		Assert.Null(shot);
		EngineHost.RunFrame();
		Assert.Equal(1024, shot.width);
		Assert.Equal(768, shot.height);
	}
}
