/*
 * Drives the menu scene end to end through Program's text commands: "frames", "click", "event",
 * "key" and "show". Each test but the last goes through startMenu, directly or through toMap,
 * which registers the scenes and loads the menu before anything else runs. The tests then click
 * display paths and check screen text, the live player progress, saved prefs and the loaded level.
 * The progress property exposes the player progress object, and some tests set play counts, coins
 * or config flags on it or on GameConfigVO.instance before clicking, to choose which screen a
 * button opens. The quit test instead starts the program as a child process and feeds it the same
 * commands on standard input.
 */
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using Xunit;

/// The jobs a player reaches from the start, through the start's own scene builders and commands.
public class StartJobsTests : GameTest
{
	/// <summary>
	/// Display path of the first town tile on the map; markers such as m0 and m1 and the gamble1
	/// building are reached by appending their names to it.
	/// </summary>
	const string TOWN = "MapScreen/inner/content/tiles/town_guzzleville/Town_guzzleville/";

	/// Builds the menu scene offline (no server url: the data ships with the build) and runs it past the loading screen.
	static void startMenu()
	{
		BuildInfoBehaviour.setString("baseServerUrl", "");
		Scenes.register();
		EngineHost.LoadScene(GameConstants.LEVEL_MENU);
		// Sixty frames carry the scene past the loading screen; the first test checks this by
		// LoadingAnimated1 being gone.
		Program.run("frames 60");
	}

	/// <summary>
	/// Program.find returns null for a missing path, and `as` gives null for a non-text object, so
	/// either case fails the test with a NullReferenceException rather than returning null.
	/// </summary>
	static string text(string path)
	{
		return (Program.find(path) as TextField).text;
	}

	/// <summary>
	/// Not cached: each access goes through the config component's singleton, so tests always see
	/// the progress object it holds at that moment.
	/// </summary>
	static PlayerProgressVO progress { get { return GameConfigComponent.instance.playerProgress; } }

	[Fact]
	public void TitleMenuShowsPlayAfterTheIntroAndPlayOnANewProfileLoadsTheFirstLevel()
	{
		startMenu();
		// After the loading screen the play button does not exist yet; the INTRO_DONE event sent
		// next is what brings it up, and run answers "ok" when the event is handled.
		Assert.Null(Program.find("LoadingAnimated1"));
		Assert.Null(Program.find("Screen_Widescreen/bg5/inner/play_btn"));
		Assert.Equal("ok", Program.run("event Screen_Widescreen/bg5/inner INTRO_DONE"));
		Assert.Equal("PLAY", text("Screen_Widescreen/bg5/inner/play_btn/txt"));

		Program.run("click Screen_Widescreen/bg5/inner/play_btn");
		Program.run("frames 60");
		// With no plays recorded on the profile, Play goes straight into the tutorial level
		// instead of the map.
		Assert.Equal("guzzleville_1_tut_1", Application.loadedLevelName);
	}

	[Fact]
	public void PlayOnAPlayedProfileOpensTheMapWhoseLevelOpensItsInfoAndPlays()
	{
		startMenu();
		// A play count of 1 on the tutorial is what makes Play open the map here rather than the
		// tutorial as in the test above.
		progress.getLevelProgressForLevelId("guzzleville_1_tut_1", true).playCount = 1;
		Program.run("event Screen_Widescreen/bg5/inner INTRO_DONE");
		Program.run("click Screen_Widescreen/bg5/inner/play_btn");
		Program.run("frames 40");

		Assert.Equal("1,000", text("MapHud/coins_container/coins_txt"));
		Assert.Equal("LEVEL 1", text("MapHud/level_container/level_txt"));
		Assert.Equal("1", text(TOWN + "m0/txt"));
		// Program.show dumps the display tree as indented text; a padlock line directly under m0
		// would mean the first marker is locked, while the second marker's padlock is visible.
		Assert.DoesNotContain("m0 (MapMarker)\n                padlock", Program.show().Replace("\r", ""));
		Assert.True(Program.find(TOWN + "m1/padlock").visible);

		Program.run("click " + TOWN + "m0");
		Program.run("frames 30");
		Assert.Equal("LEARN TO LEAD THE CONGA", text("LevelInfoScreen/inner/m0/txt"));
		// The first loadout slot holds a store item icon carrying the extra_life marker.
		Assert.IsType<StoreItemIcon>(Program.find("LevelInfoScreen/inner/loadout_container/#0"));
		Assert.NotNull(Program.find("LevelInfoScreen/inner/loadout_container/#0/icon_marker/extra_life"));

		Program.run("click LevelInfoScreen/inner/play_btn");
		Program.run("frames 60");
		Assert.Equal("guzzleville_1_tut_1", Application.loadedLevelName);
	}

	[Fact]
	public void StoreBuysAPerkWithEnoughCoinsAndRefusesWithTooFew()
	{
		// The row is reached by position segments rather than names, so its title is checked first
		// to make sure the position still lands on the perk.
		const string ROW = "StoreScreen/inner/#3/#0/#2/";
		startMenu();
		// Return on the title reaches the map even on a new profile, where a Play click would load
		// the tutorial.
		Program.run("key Return");
		Program.run("frames 40");
		Program.run("click MapHud/shop_btn");
		Program.run("frames 30");
		Assert.Equal("BOMB PROOF", text(ROW + "StoreItemRow/title_txt"));

		// The row is selected first; its buy button is clicked only after that.
		Program.run("click " + ROW);
		Program.run("frames 20");
		Program.run("click " + ROW + "StoreItemRow/buy_btn");
		// From 1,000 coins the buy leaves 750, so the perk costs 250; the saved progress and the
		// store's coin label both show the new total at once.
		Assert.Equal(750, progress.coins);
		Assert.Contains("\"coins\":750", PlayerPrefs.GetString("PlayerProgressVO_local"));
		Assert.Equal("750", text("StoreScreen/inner/currency/coins_txt"));

		// With only 100 coins the same buy is refused: the coins stay and an active message box is
		// shown instead.
		progress.coins = 100;
		Program.run("click " + ROW + "StoreItemRow/buy_btn");
		Assert.Equal(100, progress.coins);
		Assert.NotNull(CongaUIController.instance.messageBoxInstance);
		Assert.True(CongaUIController.instance.messageBoxInstance.screenActive);
	}

	[Fact]
	public void SettingsShowSoundControlsAndItsLabelsLocalized()
	{
		startMenu();
		Program.run("key Return");
		Program.run("frames 40");
		Program.run("click MapHud/settings_btn/btn");
		Program.run("frames 30");
		// Show lists each text in quotes, so no quoted text starting with ID_ means every label
		// was localized.
		string shown = Program.show();
		Assert.Contains("SoundControlsContainer (SoundControlsContainer)", shown);
		Assert.Contains("\"RESET PROGRESS\"", shown);
		Assert.DoesNotContain("\"ID_", shown);
	}

	/// <summary>
	/// Path to the settings list; its rows are found by name or by position (#8 credits, #14
	/// quality slider, #18 reset progress).
	/// </summary>
	const string SETTINGS = "SettingScreen/inner/#2/#0/";

	/// <summary>
	/// With a button path it also clicks that button and waits 30 frames for the screen it opens.
	/// </summary>
	static void toMap(string button = null)
	{
		startMenu();
		Program.run("key Return");
		Program.run("frames 40");
		if (button != null) { Program.run("click " + button); Program.run("frames 30"); }
	}

	[Fact]
	public void SettingsSoundToggleAndQualitySliderAreSavedAndApplied()
	{
		toMap("MapHud/settings_btn/btn");
		Program.run("click " + SETTINGS + "SoundOptionsRow/SoundControlsContainer/btn_sfx");
		Assert.False(SoundManager.instance.enableSfx);
		// A mouse down on the quality handle followed by a move on the stage root drags the slider
		// down to 0.
		Program.run("event " + SETTINGS + "#14/btn mouseDown");
		Program.run("event / mouseMove");
		Assert.Equal("0", text(SETTINGS + "#14/btn/txt"));
		// Leaving the screen applies quality 0 as a master texture limit of 1 and writes the
		// config, with sound and quality, under PREFS_KEY.
		Program.run("click SettingScreen/inner/back_btn");
		Assert.Equal(1, QualitySettings.masterTextureLimit);
		string saved = PlayerPrefs.GetString(GameConfigVO.PREFS_KEY);
		Assert.Contains("\"enableSfx\":false", saved);
		Assert.Contains("\"qualitySetting\":0", saved);
	}

	[Fact]
	public void SettingsResetProgressAsksTwiceThenReopensTheMapWithDefaults()
	{
		toMap("MapHud/settings_btn/btn");
		// Coins set to 5 so the reset has something to undo.
		progress.coins = 5;
		Program.run("click " + SETTINGS + "#18");
		Assert.Equal("RESET GAME?", text("MessageBox2/inner/title_txt"));
		Program.run("click MessageBox2/inner/ok_btn");
		Program.run("frames 20");
		// The first confirmation only opens a second one; the reset happens on the second ok.
		Assert.Equal("REALLY RESET GAME?", text("MessageBox2/inner/title_txt"));
		Program.run("click MessageBox2/inner/ok_btn");
		Program.run("frames 60");
		Assert.Equal(GameConstants.DEFAULT_COINS, progress.coins);
		Assert.Equal("1,000", text("MapHud/coins_container/coins_txt"));
	}

	[Fact]
	public void SettingsShowCreditsLoadsTheCreditsSceneWhichEndsOnTheMap()
	{
		toMap("MapHud/settings_btn/btn");
		Program.run("click " + SETTINGS + "#8");
		// The scene change takes an unknown number of frames, so it steps one frame at a time, up
		// to 200, and stops as soon as the credits level is loaded.
		for (int i = 0; i < 200 && Application.loadedLevelName != GameConstants.CREDITS_LEVEL; i++) Program.run("frames 1");
		Assert.Equal(GameConstants.CREDITS_LEVEL, Application.loadedLevelName);
		Program.run("frames 2");
		// Two frames in, the credits scene already has its map tiles but is still behind the
		// loading screen, which is gone 60 frames later.
		Assert.NotEmpty(Object.FindObjectOfType<CreditsScreen>().m_MapTiles);
		Assert.True(Program.find("LoadingAnimated1").visible);
		Program.run("frames 60");
		Assert.Null(Program.find("LoadingAnimated1"));
		Assert.Equal(GameConstants.CREDITS_LEVEL, Application.loadedLevelName);
		// After 700 more frames the credits have ended on their own and the menu scene is back
		// with the map HUD.
		Program.run("frames 700");
		Assert.Equal(GameConstants.LEVEL_MENU, Application.loadedLevelName);
		Assert.NotNull(Program.find("MapHud/shop_btn"));
	}

	[Fact]
	public void MapOpensPlayerLevelAndLevelInfoOpensStatsSkirmishAndCloses()
	{
		toMap();
		progress.getLevelProgressForLevelId("guzzleville_1_tut_1", true).playCount = 1;
		// Skirmish is enabled for all levels so the skirmish button works on the tutorial.
		GameConfigVO.instance.globalEnableSkirmishAllLevels = true;
		Program.run("click MapHud/level_container");
		Program.run("frames 30");
		Assert.Equal("LEVEL 1", text("PlayerLevelScreen/inner/level_num_container/txt"));
		Program.run("click PlayerLevelScreen/inner/back_btn");
		Program.run("click " + TOWN + "m0");
		Program.run("frames 30");
		Program.run("click LevelInfoScreen/inner/btn_stats");
		Program.run("frames 30");
		Assert.True(CongaUIController.instance.isTopModal(Object.FindObjectOfType<StatsScreen>()));
		// its rows in English, each with its value
		Assert.Null(find<TextField>(t => t.text != null && (t.text.StartsWith("ID_") || t.text.EndsWith(": "))));
		Program.run("click " + TOWN + "m0");
		Program.run("frames 30");
		Program.run("click LevelInfoScreen/inner/btn_skirmish");
		Program.run("frames 30");
		Assert.True(CongaUIController.instance.isTopModal(Object.FindObjectOfType<LevelSkirmishScreen>()));
		Program.run("click " + TOWN + "m0");
		Program.run("frames 30");
		Program.run("click LevelInfoScreen/inner/back_btn");
		// Back on level info leaves no modal at all, so neither the stats nor the skirmish screen
		// stayed open underneath.
		Assert.False(CongaUIController.instance.hasModal());
	}

	[Fact]
	public void LevelInfoSlotEquipsAPerkBoughtInTheStore()
	{
		toMap();
		progress.getLevelProgressForLevelId("guzzleville_1_tut_1", true).playCount = 1;
		Program.run("click " + TOWN + "m0");
		Program.run("frames 30");
		Program.run("click LevelInfoScreen/inner/loadout_container/#1");
		Program.run("frames 30");
		Program.run("click StoreScreen/inner/#3/#0/#2/StoreItemRow/buy_btn");
		Program.run("frames 30");
		// The equipped item's id starts with bomb_proof, and level info is back on top after the
		// purchase.
		Assert.StartsWith("bomb_proof", progress.getLoadoutSlot(1).itemId);
		Assert.True(CongaUIController.instance.isTopModal(CongaUIController.instance.levelInfo));
	}

	/// The town's gamble building opens the roulette, whose wheel keeps looping until a bet; a bet on red
	/// leaves the balance, the wheel spins on and lands, a win pays double on continue, back to the map.
	[Fact]
	public void RouletteFromTheMapBetsSpinsPaysAWinAndGoesBack()
	{
		const string BET = "GambleContainer/inner/PlaceBet/";
		toMap(TOWN + "gamble1");
		Program.run("frames 60");
		Assert.Equal("1,000", text("GambleContainer/coins_container/coins_txt"));
		// A win chance of 100 makes this spin a win.
		GameConfigVO.instance.gambleWinChance = 100;
		Program.run("click " + BET + "btn_add");
		Program.run("click " + BET + "red_btn");
		// The add button raises the bet to 100, and betting on red takes it at once: 1,000 becomes
		// 900.
		Assert.Equal(900, progress.coins);
		Program.run("frames 90");
		// Ninety frames in the wheel is still spinning with no win screen; after 200 more it has
		// landed.
		Assert.Null(Program.find("GambleContainer/inner/WinInner"));
		Program.run("frames 200");
		Assert.Equal("WIN COINS X2", text("GambleContainer/inner/WinInner/msg_txt"));
		Program.run("click GambleContainer/inner/WinInner/btn_continue");
		// a tap on the close button while the winnings fly pays nothing more
		Program.run("click GambleContainer/inner/WinInner/btn_close");
		Program.run("frames 120");
		// Continue pays the bet doubled: 900 + 2 × 100 = 1,100, and the menu scene is still loaded
		// with the map.
		Assert.Equal(1100, progress.coins);
		Assert.Equal(GameConstants.LEVEL_MENU, Application.loadedLevelName);

		Program.run("click " + TOWN + "gamble1");
		Program.run("frames 90");
		Program.run("click GambleContainer/btn_back");
		Program.run("frames 120");
		Assert.NotNull(Program.find("MapHud/shop_btn"));
	}

	/// Coins for money: billing answers unpaid, so the coins stay and the player is told; the store comes back.
	[Fact]
	public void StoreCoinsForMoneyAnswerUnpaidWithAMessageAndKeepTheCoins()
	{
		const string ROW = "StoreScreen/inner/#3/#0/#11/";
		// The add button beside the coin counter opens the store, where the coin bag row sits.
		toMap("MapHud/coins_container/btn_add");
		Assert.Equal("BAG OF COINS", text(ROW + "StoreItemRow/title_txt"));
		Program.run("click " + ROW);
		Program.run("frames 20");
		Program.run("click " + ROW + "StoreItemRow/buy_btn");
		Program.run("frames 60");
		// Billing answers unpaid, so the message box says the purchase failed and the coins stay
		// at the default.
		Assert.Equal("Purchase failed", text("MessageBox1/inner/message_txt"));
		Assert.Equal(GameConstants.DEFAULT_COINS, progress.coins);
		Program.run("click MessageBox1/inner/ok_btn");
		Program.run("frames 30");
		Assert.True(CongaUIController.instance.isTopModal(Object.FindObjectOfType<StoreScreen>()));
	}

	/// The title's quit button kills the start's own process (outside the editor) after saving the prefs.
	[Fact]
	public void TitleQuitButtonEndsTheProgramWithThePrefsSaved()
	{
		// Runs the test assembly's program with dotnet as a child process, since the quit ends the
		// process it runs in.
		var info = new System.Diagnostics.ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"");
		info.RedirectStandardInput = info.RedirectStandardOutput = true;
		// XDG_DATA_HOME points the child's prefs file into this test's dataPath, where the last
		// line reads it back.
		info.Environment["XDG_DATA_HOME"] = dataPath;
		using (var start = System.Diagnostics.Process.Start(info))
		{
			// One command per line; closing standard input marks the end of the commands.
			start.StandardInput.Write("frames 400\nevent Screen_Widescreen/bg5/inner INTRO_DONE\nclick Screen_Widescreen/btn_close\nframes 1\n");
			start.StandardInput.Close();
			string shown = start.StandardOutput.ReadToEnd();
			Assert.True(start.WaitForExit(60000));
			// A nonzero exit code shows the process was killed; the last output is ok, the reply
			// to the click.
			Assert.NotEqual(0, start.ExitCode);
			Assert.EndsWith("ok", shown.Trim());
		}
		Assert.Contains("PumpkinCore_UUID", System.IO.File.ReadAllText(System.IO.Path.Combine(dataPath, "engine-standin-game", "PlayerPrefs.json")));
	}
}
