/*
 * Checks the loaded data tables, the saved player progress and settings, level unlocks, store
 * purchases, xp level-ups and sound volumes, each after startApp has run the app for three frames.
 * Progress is read through GameConfigComponent.instance.playerProgress on each access, so after a
 * restart the helpers return the newly loaded object. Several tests work through the UI, clicking
 * buttons by sending CLICK events and running a frame so the handlers can act.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using Xunit;

/// The data model and services: the tables GameConfigComponent loads, the saved player progress,
/// level unlocks, store purchases, xp levels and the sound settings.
public class DataTests : GameTest
{
	/// The app object with its config component, started as CoreApplication starts it, with the
	/// overlay camera, sound and the UI controller the menu scene holds.
	static void startApp()
	{
		// Registers the scenes before the objects are built, so that scene loads started by the
		// menu code can be resolved.
		Scenes.register();
		GameObject cam = new GameObject("OverlayCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<MovieClipOverlayCameraBehaviour>();
		cam.AddComponent<UniSWFGesturesBehaviour>();
		new GameObject("GameSoundManager").AddComponent<GameSoundManager>();
		GameObject app = new GameObject("CoreApplication");
		app.AddComponent<CoreApplication>();
		GameObject config = new GameObject("GameConfigComponent");
		config.transform.parent = app.transform;
		config.AddComponent<GameConfigComponent>();
		new GameObject("UI").AddComponent<CongaUIController>();
		EngineHost.RunFrames(3);
	}

	public DataTests()
	{
		startApp();
	}

	/// <summary>
	/// Read on each access rather than kept in a field, because a restart replaces the instance.
	/// </summary>
	static GameConfigComponent config { get { return GameConfigComponent.instance; } }

	static PlayerProgressVO progress { get { return GameConfigComponent.instance.playerProgress; } }

	static void click(DisplayObject button)
	{
		button.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
		EngineHost.RunFrames(1);
	}

	[Fact]
	public void TheConfigStartLoadsEveryTableFromTheDataFiles()
	{
		Assert.Same(config.gameConfig, GameConfigVO.instance);

		MapLevelInfoVO day2 = MapService.instance.findLevelById("guzzleville_2");
		Assert.Equal("guzzleville", day2.parentTown.name);
		Assert.Equal(1, day2.townLevelIndex);
		// Levels are in map order, so index 0 is the first tutorial level.
		Assert.Equal("guzzleville_1_tut_1", MapService.instance.getAllLevels(false)[0].uniqueLevelId);
		Assert.True(MapService.instance.findLevelById("guzzleville_10").isLastLevel);
		Assert.True(MapService.instance.findLevelById("guzzleville_survival_1").isSurvival);

		Assert.Equal(new[] { "day_2_primary", "day_2_combos", "day_2_pickups" }, MapService.instance.getLevelMissions("guzzleville_2").Select(m => m.name));
		Assert.Equal("day_2_skirmish", day2.skirmishMission.name);
		Assert.Equal("survival_1_skirmish", MapService.instance.findLevelById("guzzleville_survival_1").skirmishMission.name);
		MissionEntryVO combos = MissionService.instance.getMissionByName("day_2_combos");
		// The cache can also be indexed by a mission's id, and that gives back the same entry
		// object.
		Assert.Same(combos, MissionService.instance.cachedMissions[combos.id]);

		Assert.Equal(250, StoreService.instance.getItem("bomb_proof_1").purchaseCost);
		Assert.Equal(25, StoreService.instance.getPickup("brain_1").coinsRewardValue);
		Assert.Equal(new[] { "gib_1", "gib_2" }, StoreService.instance.getRandPickupSelector("civ_destroy").pickupIDs);
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, LevelUpService.instance.cachedLevelUpLogic.Select(l => l.levelId));
		Assert.Equal(20, LevelUpService.instance.getMaxLevel().xpRequired);
	}

	[Fact]
	public void EveryEntryNamesAClassLevelOrPickupThatExists()
	{
		foreach (MissionEntryVO mission in MissionService.instance.cachedMissions)
		{
			// Each entry names a behaviour class by string, so the name has to resolve to a
			// MissionBehaviour subclass in the game assembly.
			Type type = typeof(MissionBehaviour).Assembly.GetType(mission.monoBehaviour);
			Assert.True(typeof(MissionBehaviour).IsAssignableFrom(type), mission.name);
			// Each property key in a mission entry has to match a public field on that class,
			// because the properties are written to fields of that name.
			Assert.All(mission.proporties.Keys, key => Assert.NotNull(type.GetField(key)));
			Assert.NotNull(MapService.instance.findLevelById(mission.levelId));
		}
		// Only perk items are checked, since they are the ones that name a PerkBehaviour class.
		foreach (StoreItemEntryVO item in StoreService.instance.cachedStoreItemsDict.Values.Where(i => i.itemClass == GameConstants.ITEMCLASS_PERKS))
		{
			Assert.True(typeof(PerkBehaviour).IsAssignableFrom(typeof(PerkBehaviour).Assembly.GetType(item.monoBehaviour)), item.name);
		}
		foreach (PickupSpawnRandChanceVO selector in StoreService.instance.cachedRandPickupSelectors.Values)
		{
			Assert.All(selector.pickupIDs, id => Assert.NotNull(StoreService.instance.getPickup(id)));
		}
		Assert.NotNull(StoreService.instance.getItem(GameConstants.PLAYERDEFAULT_SLOT_ITEM_1));
	}

	[Fact]
	public void PlayerProgressAndSettingsAreSavedAndReadBackOnTheNextStart()
	{
		progress.offsetCoins(234);
		progress.offsetPurchaseItem("bomb_proof_1", 2);
		progress.getLevelProgressForLevelId("guzzleville_2", true).completedCount = 3;
		progress.queueLevelUnlock("guzzleville_3");
		progress.saveToPrefs();
		config.gameConfig.enableSfx = false;
		config.gameConfig.saveToPrefs();
		int coins = progress.coins;
		// Quitting and then resetting the host with the same data path acts as a restart, so each
		// value read after startApp must come from the saved prefs.
		Application.Quit();

		EngineHost.Reset(dataPath);
		startApp();

		Assert.Equal(coins, progress.coins);
		Assert.Equal(2, progress.getPurchaseItemCount("bomb_proof_1"));
		Assert.Equal(3, progress.getLevelProgressForLevelId("guzzleville_2").completedCount);
		Assert.Equal(new[] { "guzzleville_3" }, progress.queuedLevelUnlocks);
		Assert.False(GameConfigVO.instance.enableSfx);
		// The sound manager takes the saved sfx setting during the start, not only the config
		// object.
		Assert.False(SoundManager.instance.enableSfx);
	}

	[Fact]
	public void ANewProfileHasTheFirstLevelAndCompletingALevelUnlocksTheNextOnTheMap()
	{
		List<MapLevelInfoVO> levels = MapService.instance.getAllLevels(false);
		// Passing true creates the progress record when there is none, so next can be checked
		// before the level has been played.
		LevelProgressVO next = progress.getLevelProgressForLevelId(levels[1].uniqueLevelId, true);
		Assert.Equal(GameConstants.DEFAULT_COINS, progress.coins);
		Assert.True(progress.getLevelProgressForLevelId(levels[0].uniqueLevelId).isUnlocked);
		Assert.False(next.isUnlocked);

		// the level end: one more completion, the next level's unlock queued, progress saved
		progress.getLevelProgressForLevelId(levels[0].uniqueLevelId).completedCount++;
		// Queuing the unlock marks the next level available, but it does not unlock it yet.
		levels[0].unlockNextLevel(true);
		progress.saveToPrefs();
		Assert.True(next.available);
		Assert.False(next.isUnlocked);

		CongaUIController.instance.mapScreen();
		// the map plays the unlock, then waits for its continue button
		DisplayObject continueBtn = null;
		// Runs up to 1000 frames, one at a time, until the map's unlock screen shows its continue
		// button.
		for (int i = 0; i < 1000 && (continueBtn == null || !continueBtn.visible); i++)
		{
			EngineHost.RunFrame();
			continueBtn = Program.find("LevelUnlockScreen/inner/continue_btn");
		}
		// Only the click on continue applies the queued unlock and empties the queue.
		Assert.False(next.isUnlocked);
		click(continueBtn);
		EngineHost.RunFrames(30);

		Assert.True(next.isUnlocked);
		Assert.Empty(progress.queuedLevelUnlocks);
	}

	[Fact]
	public void ALevelAboveThePlayersXpLevelWaitsForItAndTheLastLevelOpensSurvival()
	{
		MapLevelInfoVO day3 = MapService.instance.findLevelById("guzzleville_3");
		// Returns false because guzzleville_3 needs an xp level the new profile does not have; the
		// level becomes available but is neither unlocked nor queued.
		Assert.False(MapService.instance.findLevelById("guzzleville_2").unlockNextLevel(true));
		LevelProgressVO day3Progress = progress.getLevelProgressForLevelId(day3.uniqueLevelId);
		Assert.True(day3Progress.available);
		Assert.False(day3Progress.isUnlocked);
		Assert.Empty(progress.queuedLevelUnlocks);
		Assert.False(day3.unlockLevel(false, true));

		progress.xpLevel = day3.requiredXpLevel;
		// Once xpLevel reaches requiredXpLevel, the same call succeeds.
		Assert.True(day3.unlockLevel(false, true));
		Assert.True(day3Progress.isUnlocked);

		MapService.instance.findLevelById("guzzleville_10").unlockNextLevel(true);
		// After the last numbered day, the level queued next is the survival level.
		Assert.Equal(new[] { "guzzleville_survival_1" }, progress.queuedLevelUnlocks);
	}

	[Fact]
	public void TheStoreBuysWithEnoughCoinsRefusesTooFewAndStopsAtTheItemsMaxCount()
	{
		StoreItemEntryVO perk = StoreService.instance.getItem("bomb_proof_1");
		StoreScreen store = CongaUIController.instance.showStoreScreen();
		EngineHost.RunFrames(2);
		StoreItemRow row = store.itemRows.Find(r => r.item == perk);

		progress.coins = perk.purchaseCost - 1;
		click(row.buy_btn);
		Assert.Equal(0, progress.getPurchaseItemCount(perk.name));
		Assert.Equal(perk.purchaseCost - 1, progress.coins);
		// Closes the out-of-coins box that the refused purchase opened, so the next clicks reach
		// the store row.
		CongaUIController.instance.closeModalScreen(CongaUIController.instance.modalStack[CongaUIController.instance.modalStack.Count - 1]);

		progress.coins = perk.purchaseCost * 2;
		progress.offsetPurchaseItem(perk.name, perk.maxCount - 1);
		// With 2 × cost coins and maxCount - 1 owned, the first click buys the last allowed item
		// and leaves cost coins, and the second click is refused at the max count, so the coins
		// stay at cost.
		click(row.buy_btn);
		click(row.buy_btn);
		Assert.Equal(perk.purchaseCost, progress.coins);
		// Read back through loadFrompPrefs to show that the purchase was also saved.
		Assert.Equal(perk.maxCount, PlayerProgressVO.loadFrompPrefs().getPurchaseItemCount(perk.name));
	}

	[Fact]
	public void StarsFillTheXpLevelAndTheLevelUpRaisesItAndPaysItsReward()
	{
		LevelUpVO first = progress.getPlayerLevel();
		Assert.Equal(1, first.levelId);
		// Adding xpRequired + 2 stars fills the bar only up to xpRequired; the 2 extra stars are
		// not kept.
		progress.incLevelProgress(first.xpRequired + 2);
		Assert.Equal(first.xpRequired, progress.xpStarProgress);

		int coins = progress.coins;
		CongaUIController.instance.showLevelUp(true);
		// The level-up screen runs its animation for these frames, then raises xpLevel, clears the
		// stars and pays level 2's rewardCoins.
		EngineHost.RunFrames(600);

		Assert.Equal(2, progress.xpLevel);
		Assert.Equal(0, progress.xpStarProgress);
		Assert.Equal(coins + LevelUpService.instance.getByLevelId(2).rewardCoins, progress.coins);

		progress.xpLevel = LevelUpService.instance.getMaxLevel().levelId;
		// At the top level incPlayerLevel refuses, and getPlayerLevel keeps returning the top
		// entry.
		Assert.False(progress.incPlayerLevel());
		Assert.Same(LevelUpService.instance.getMaxLevel(), progress.getPlayerLevel());
	}

	[Fact]
	public void ASoundPlaysAtItsConfiguredVolumeAndNotWhenSoundIsOff()
	{
		GameSoundManager sound = GameSoundManager.instance;
		foreach (System.Reflection.FieldInfo field in typeof(SfxConstants).GetFields())
		{
			// A constant can be a single id or an array of ids; a null id is allowed, and every
			// other id must have an entry in the sound settings.
			string[] ids = field.GetValue(null) as string[] ?? new[] { field.GetValue(null) as string };
			Assert.All(ids, id => Assert.True(id == null || sound.globalSoundSettings.ContainsKey(id), field.Name));
		}
		sound.playSfx(SfxConstants.SFX_ZOMBIE_GROAN_1, 0.5f);
		AudioSource source = sound.transform.Find(SfxConstants.SFX_ZOMBIE_GROAN_1).GetComponent<AudioSource>();
		Assert.True(source.isPlaying);
		// The expected 0.4 is not the 0.5 argument, so the played volume also depends on the
		// configured settings for this sound.
		Assert.Equal(0.4f, source.volume, 3);

		sound.playMusic(SfxConstants.MUSIC_MAP);
		Assert.Equal(0.7f, sound.music.volume, 3);

		config.gameConfig.enableSfx = false;
		// With sfx turned off and applied, the same sound does not start again.
		config.gameConfig.applyAudioSettings();
		sound.playSfx(SfxConstants.SFX_ZOMBIE_GROAN_1);
		Assert.False(source.isPlaying);
	}
}
