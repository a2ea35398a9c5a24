using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using Xunit;

/// The jobs a player reaches from the start, through the start's own scene builders and commands.
public class StartJobsTests : GameTest
{
	const string TOWN = "MapScreen/inner/content/tiles/town_guzzleville/Town_guzzleville/";

	/// Builds the menu scene offline (no server url: the data ships with the build) and runs it past the loading screen.
	static void startMenu()
	{
		BuildInfoBehaviour.setString("baseServerUrl", "");
		Scenes.register();
		EngineHost.LoadScene(GameConstants.LEVEL_MENU);
		Program.run("frames 60");
	}

	static string text(string path)
	{
		return (Program.find(path) as TextField).text;
	}

	static PlayerProgressVO progress { get { return GameConfigComponent.instance.playerProgress; } }

	[Fact]
	public void TitleMenuShowsPlayAfterTheIntroAndPlayOnANewProfileLoadsTheFirstLevel()
	{
		startMenu();
		Assert.Null(Program.find("LoadingAnimated1"));
		Assert.Null(Program.find("Screen_Widescreen/bg5/inner/play_btn"));
		Assert.Equal("ok", Program.run("event Screen_Widescreen/bg5/inner INTRO_DONE"));
		Assert.Equal("PLAY", text("Screen_Widescreen/bg5/inner/play_btn/txt"));

		Program.run("click Screen_Widescreen/bg5/inner/play_btn");
		Program.run("frames 60");
		Assert.Equal("guzzleville_1_tut_1", Application.loadedLevelName);
	}

	[Fact]
	public void PlayOnAPlayedProfileOpensTheMapWhoseLevelOpensItsInfoAndPlays()
	{
		startMenu();
		progress.getLevelProgressForLevelId("guzzleville_1_tut_1", true).playCount = 1;
		Program.run("event Screen_Widescreen/bg5/inner INTRO_DONE");
		Program.run("click Screen_Widescreen/bg5/inner/play_btn");
		Program.run("frames 40");

		Assert.Equal("1,000", text("MapHud/coins_container/coins_txt"));
		Assert.Equal("LEVEL 1", text("MapHud/level_container/level_txt"));
		Assert.Equal("1", text(TOWN + "m0/txt"));
		Assert.DoesNotContain("m0 (MapMarker)\n                padlock", Program.show().Replace("\r", ""));
		Assert.True(Program.find(TOWN + "m1/padlock").visible);

		Program.run("click " + TOWN + "m0");
		Program.run("frames 30");
		Assert.Equal("LEARN TO LEAD THE CONGA", text("LevelInfoScreen/inner/m0/txt"));
		Assert.IsType<StoreItemIcon>(Program.find("LevelInfoScreen/inner/loadout_container/#0"));
		Assert.NotNull(Program.find("LevelInfoScreen/inner/loadout_container/#0/icon_marker/extra_life"));

		Program.run("click LevelInfoScreen/inner/play_btn");
		Program.run("frames 60");
		Assert.Equal("guzzleville_1_tut_1", Application.loadedLevelName);
	}

	[Fact]
	public void StoreBuysAPerkWithEnoughCoinsAndRefusesWithTooFew()
	{
		const string ROW = "StoreScreen/inner/#3/#0/#2/";
		startMenu();
		Program.run("key Return");
		Program.run("frames 40");
		Program.run("click MapHud/shop_btn");
		Program.run("frames 30");
		Assert.Equal("BOMB PROOF", text(ROW + "StoreItemRow/title_txt"));

		Program.run("click " + ROW);
		Program.run("frames 20");
		Program.run("click " + ROW + "StoreItemRow/buy_btn");
		Assert.Equal(750, progress.coins);
		Assert.Contains("\"coins\":750", PlayerPrefs.GetString("PlayerProgressVO_local"));
		Assert.Equal("750", text("StoreScreen/inner/currency/coins_txt"));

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
		string shown = Program.show();
		Assert.Contains("SoundControlsContainer (SoundControlsContainer)", shown);
		Assert.Contains("\"RESET PROGRESS\"", shown);
		Assert.DoesNotContain("\"ID_", shown);
	}
}
