/*
 * Tests the game's perks, level end flow, pause and level unlocks by driving a hosted engine frame
 * by frame. Each test writes a saved progress string to PlayerPrefs and loads a level through
 * playWithPerks. It then clicks HUD slots or screen buttons and asserts on the game's singletons:
 * the snake controller, the player progress, the UI controller and the mission manager. The frame
 * helpers differ: click runs one frame after its event, runSeconds turns seconds into frames at 30
 * a second, and runUntil polls for up to a minute. winLevel chains these to reach an opened end
 * screen, which the cash-in and gamble tests share.
 */
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using Xunit;

public class PerkAndLevelEndTests : GameTest
{
	/// <summary>
	/// A getter rather than a stored field, so after a retry reloads the level it yields the
	/// current instance.
	/// </summary>
	SnakeController snake { get { return SnakeController.instance; } }
	/// <summary>
	/// Read through the config component on every access, so it follows whatever progress object
	/// the game holds at the time.
	/// </summary>
	PlayerProgressVO progress { get { return GameConfigComponent.instance.playerProgress; } }
	/// <summary>
	/// Set by playWithPerks; setMoving and the perk tests read it, so it is null until a level is
	/// played.
	/// </summary>
	ZombieDroneBehaviour head;
	/// <summary>
	/// The survival test changes this before calling playWithPerks; every other test plays the
	/// default.
	/// </summary>
	string levelId = "guzzleville_2";
	/// <summary>
	/// Filled only after winLevel registers its log callback; the cash-in test searches it for the
	/// rating prompt line.
	/// </summary>
	readonly List<string> logged = new List<string>();

	/// <summary>
	/// xUnit builds a fresh instance for each test, so this art setup is in place before every
	/// level load that reads the row.
	/// </summary>
	public PerkAndLevelEndTests()
	{
		// The HUD art's slot row holds one perk slot as the template of its items.
		MovieClip.artChildren["slots_container"] = new[] { "PerkSlotIcon" };
	}

	/// Plays levelId with a saved game of 500 coins, 2 of the 3 stars of the first xp level and
	/// two units of each store item in loadout slots 0, 1, 2; returns their HUD slots.
	List<PerkSlotIcon> playWithPerks(params string[] items)
	{
		// Built by hand as JSON entries. For ("a", "b") it gives "a" with slotId 0, then ", " and
		// "b" with slotId 1, each with count 2. No items leaves purchasedItems empty.
		string saved = "";
		for (int i = 0; i < items.Length; i++)
		{
			saved += (i > 0 ? ", " : "") + "\"" + items[i] + "\": {\"itemId\": \"" + items[i] + "\", \"count\": 2, \"slotId\": " + i + "}";
		}
		// Written before the level loads so the game starts from this save.
		PlayerPrefs.SetString("PlayerProgressVO_local", "{\"coins\": 500, \"xpStarProgress\": 2, \"purchasedItems\": {" + saved + "}}");
		LevelFixture.load(levelId);
		head = LevelFixture.play();
		// Slots are taken in child order, so index i in the returned list matches items[i]; the
		// cast assumes every child of the row is a perk slot.
		MovieClip row = HUD.instance.screenMc.getChildByName<MovieClip>("slots_container");
		List<PerkSlotIcon> slots = new List<PerkSlotIcon>();
		for (int i = 0; i < row.numChildren; i++) slots.Add((PerkSlotIcon)row.getChildAt(i));
		return slots;
	}

	static void click(DisplayObject button)
	{
		// The frame after the event lets anything the click sets up on the next update show before
		// the caller asserts.
		button.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
		EngineHost.RunFrame();
	}

	/// Sets the line moving, towards the middle of the level.
	void setMoving()
	{
		// Presses towards z = 0: a head at z = 3 gets -1 (down), one at z = -2 gets +1.
		LevelFixture.key("Vertical", head.transform.position.z > 0 ? -1 : 1);
	}

	/// Runs s seconds of frames; a moving line laps clear of the walls.
	static void runSeconds(float s)
	{
		// Frame count is (int)(s * 30) + 2, so runSeconds(10) runs 302 frames.
		for (int f = 0; f < (int)(s * 30) + 2; f++)
		{
			EngineHost.RunFrame();
			// Lapping after each frame keeps a moving line clear of the walls over long runs.
			LevelFixture.lap();
		}
	}

	[Fact]
	public void FastZombieLuckAndSmashSetTheLineUpForTheirTimeThenPutItBack()
	{
		List<PerkSlotIcon> slots = playWithPerks("fast_zombie_1", "pickup_luck_1", "smash_destructables_1");
		float speed = snake.moveSpeed;
		foreach (PerkSlotIcon slot in slots) click(slot);
		// Fast zombie multiplies speed by 1.5 and uses up one of the two saved units.
		Assert.Equal(speed * 1.5f, snake.moveSpeed);
		Assert.Equal(4, snake.perkPickupLuckMultiplier);
		Assert.Equal(4, snake.perkPickupAmtMultiplier);
		Assert.True(snake.perkShashThroughDestrucables);
		Assert.Equal(1, progress.getPurchaseItemCount("fast_zombie_1"));

		// After 10 s the speed and smash effects have ended while luck still holds; by 20 s luck
		// and amount are back to 1.
		runSeconds(10);
		Assert.Equal(speed, snake.moveSpeed);
		Assert.False(snake.perkShashThroughDestrucables);
		Assert.Equal(4, snake.perkPickupLuckMultiplier);
		runSeconds(10);
		Assert.Equal(1, snake.perkPickupLuckMultiplier);
		Assert.Equal(1, snake.perkPickupAmtMultiplier);
	}

	[Fact]
	public void BulletTimeSlowsTheGameForItsTimeThenSpeedsItBackUp()
	{
		PerkSlotIcon slot = playWithPerks("bullet_time_1")[0];
		click(slot);
		Assert.True(Time.timeScale < 1);
		Assert.True(slot.perkInstance.activated);

		// Allows 5 s of play at a 0.3 time scale plus 2 s, about 18.7 s or some 560 frames.
		runSeconds(5 / 0.3f + 2);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(slot.perkInstance.activated);
	}

	[Fact]
	public void TheMagnetPerkPullsNearPickupsToTheHeadUntilItEnds()
	{
		click(playWithPerks("magnetic_pickup_1")[0]);
		// The pickup starts 2 units right of the head, inside the magnet's reach within a second.
		PickupBehaviour pickup = PickupBehaviour.spawnRandomPickupAtPos(head.transform.position + Vector3.right * 2, head.transform.position, "civ", false).GetComponent<PickupBehaviour>();
		runSeconds(1);
		Assert.True(pickup.GetComponent<MagneticPickupBehaviourTweener>());

		runSeconds(15);
		Assert.False(head.GetComponent<MagneticPickupBehaviour>());
	}

	[Fact]
	public void TheScreamerPanicsCiviliansNearTheHeadAndCalmsAllAtTheEnd()
	{
		PerkSlotIcon slot = playWithPerks("screamer_1")[0];
		CivilianNPC near = LevelFixture.civilian(head.transform.position + Vector3.right);
		CivilianNPC far = LevelFixture.civilian(head.transform.position + Vector3.right * 10, 2);
		// One frame lets both civilians settle before the scream is triggered.
		EngineHost.RunFrame();
		click(slot);
		EngineHost.RunFrame();
		Assert.Equal(CivilianNPC.STATE_SCREAMER_PANIC, near.npcState);
		Assert.NotEqual(CivilianNPC.STATE_SCREAMER_PANIC, far.npcState);

		runSeconds(10);
		Assert.NotEqual(CivilianNPC.STATE_SCREAMER_PANIC, near.npcState);
	}

	[Fact]
	public void TheOpenPortalPerkOpensAnExitThatEndsTheLevelWithThePrimaryMission()
	{
		click(playWithPerks("open_portal_1")[0]);
		runSeconds(1);
		LevelExitBehaviour portal = (LevelExitBehaviour)Object.FindObjectOfType(typeof(LevelExitBehaviour));
		Assert.True(portal.isOpen);
		Assert.True(GameDirector.instance.exitOpen);
		// The portal holds the active primary mission, which is the mission completed when the
		// line passes through it.
		Assert.Same(MissionManagerBehaviour.instance.activePrimaryMission, portal.completionMissionOnExit);

		// the portal in the way of the line, set moving
		setMoving();
		portal.transform.position = LevelFixture.ahead();
		runSeconds(4);
		Assert.True(MissionManagerBehaviour.instance.activePrimaryMission.missionState.completed);
		Assert.True(CongaUIController.instance.endLevelIntance.screenActive);
	}

	static GameObject mine(Vector3 pos)
	{
		GameObject m = new GameObject("Mine");
		m.tag = "Mine";
		m.transform.position = pos;
		m.AddComponent<SphereCollider>().isTrigger = true;
		foreach (string part in new[] { "gfx", "explosion" })
		{
			GameObject g = new GameObject(part);
			g.transform.parent = m.transform;
			g.AddComponent<MeshRenderer>();
			g.AddComponent<SpriteSheetMovieClipBehaviour>();
			g.AddComponent<TopDownSortBehaivour>();
		}
		m.AddComponent<MineBehaivour>();
		return m;
	}

	[Fact]
	public void BombProofSavesTheLineFromMinesAndAnExtraLifeFromOneCrash()
	{
		List<PerkSlotIcon> slots = playWithPerks("bomb_proof_1", "extra_life_1");
		// Two saved extra life units give two lives. Clicking that slot does not leave it
		// activated, unlike the timed perks.
		Assert.Equal(2, snake.zombieLives);
		click(slots[1]);
		Assert.False(slots[1].perkInstance.activated);

		click(slots[0]);
		// a mine in the way of the line, set moving
		setMoving();
		// The mine lies 1.2 ahead, close enough for the head to set it off within the 6 frames
		// that follow.
		GameObject m = mine(LevelFixture.ahead(1.2f));
		EngineHost.RunFrames(6);
		Assert.True(m.GetComponent<MineBehaivour>().m_mineActivated);
		Assert.False(snake.isGameOver);
		Assert.Equal(2, snake.zombieLives);

		// After 10 s bomb proof no longer prevents death, so the next lost life spends an extra
		// life instead: lives go from 2 to 1 and the item count from 2 to 1.
		runSeconds(10);
		Assert.False(slots[0].perkInstance.preventDeath);
		snake.OnLifeLost(new DamageInfo());
		Assert.False(snake.isGameOver);
		Assert.Equal(1, snake.zombieLives);
		Assert.Equal(1, progress.getPurchaseItemCount("extra_life_1"));
	}

	/// Runs frames until done holds (at most a minute of play).
	static void runUntil(System.Func<bool> done)
	{
		// 1800 frames is 60 s at 30 frames a second. The final assertion fails the test if the
		// condition never held.
		for (int i = 0; i < 1800 && !done(); i++) EngineHost.RunFrame();
		Assert.True(done());
	}

	static MovieClip button(CongaUIScreen screen, string name)
	{
		return screen.inner.getChildByName<MovieClip>(name);
	}

	/// Ends the level with the primary mission done, four zombies in the line and a can and a
	/// burger collected; returns the end screen once its buttons are up, having continued past
	/// the star and level up screens on the way.
	LevelEndScreen winLevel()
	{
		playWithPerks();
		Application.RegisterLogCallback((text, trace, type) => logged.Add(text));
		// Three pickups plus the head make the line of four that lengthAtEnd and maxLength report.
		for (int i = 0; i < 3; i++) ZombieFollow.instance.OnPickupCivilian("Bob", "civi_1");
		for (int i = 0; i < 2; i++) ComboManagerBehaviour.instance.AddCivilian();
		EngineHost.RunFrames(10);
		HUD.instance.m_PickupsCollected.AddRange(new[] { "can_1", "burger_1" });
		MissionManagerBehaviour.instance.activePrimaryMission.completeMission();
		HUD.instance.showEndLevel();
		runUntil(() => CongaUIController.instance.endLevelIntance);
		LevelEndScreen end = CongaUIController.instance.endLevelIntance;
		// The predicate clicks continue on the player level and level up screens whenever their
		// button shows. It ends once the end screen reports it has opened. The `s &&` check skips
		// a screen that is null or destroyed.
		runUntil(delegate
		{
			foreach (CongaUIScreen s in new CongaUIScreen[] { CongaUIController.instance.playerLevelInstance, (LevelUpScreen)Object.FindObjectOfType(typeof(LevelUpScreen)) })
			{
				if (s && s.screenActive && button(s, "continue_btn").visible) click(button(s, "continue_btn"));
			}
			return end.alreadyOpen;
		});
		return end;
	}

	[Fact]
	public void CashingInAWonLevelPaysTheLineAndStashAwardsStarsLevelsUpAndUnlocksTheNextLevel()
	{
		LevelEndScreen end = winLevel();
		// the platform's app rating prompt, after a won level
		Assert.Contains(logged, l => l.StartsWith("AppRatingPrompt: would ask"));
		LevelProgressVO level = progress.getLevelProgressForLevelId("guzzleville_2");
		Assert.Equal(4, level.LastLevelStats.lengthAtEnd);
		Assert.Equal(4, level.LastLevelStats.maxLength);
		// the run's combos in the totals that the stats screen shows
		Assert.Equal(1, level.LastLevelStats.totalX2Combos);
		Assert.Equal(1, level.completedCount);
		// The level's last play time must lie within 5 s of now, in Unix seconds.
		Assert.InRange(System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - level.lastPlayTime, 0, 5);
		// The mission's star filled the first xp level, which pays 250 coins.
		Assert.Equal(2, progress.xpLevel);
		Assert.Equal(500 + 250, progress.coins);

		MovieClip cashIn = button(end, "cashin_btn");
		Assert.Equal("CASH IN", cashIn.getChildByName<TextField>("txt").text);
		click(cashIn);
		runUntil(() => Application.loadedLevelName == GameConstants.LEVEL_MENU);

		PlayerProgressVO saved = PlayerProgressVO.loadFrompPrefs();
		// Traced: 500 saved, plus 250 for the xp level, plus 4 zombies times the per-zombie
		// reward, plus 5 and 10.
		Assert.Equal(500 + 250 + 4 * GameConstants.completeZombieCoinsPerZombie + 5 + 10, saved.coins);
		Assert.Equal(2, saved.xpLevel);
		Assert.Equal(new[] { "guzzleville_3" }, saved.queuedLevelUnlocks);
	}

	[Fact]
	public void GamblingTakesTheWinningsToTheRouletteInsteadOfTheBalance()
	{
		click(button(winLevel(), "gamble_btn"));
		runUntil(() => Application.loadedLevelName == GameConstants.LEVEL_GAMBLE);

		MenuOptionsVO options = (MenuOptionsVO)CoreApplication.instance.currentLevelOptions;
		// The gamble reward equals the cash-in winnings, while the saved balance stays at 750.
		Assert.Equal(4 * GameConstants.completeZombieCoinsPerZombie + 5 + 10, options.gambleReward);
		Assert.Equal(500 + 250, PlayerProgressVO.loadFrompPrefs().coins);
		Assert.Equal(new[] { "guzzleville_3" }, progress.queuedLevelUnlocks);
	}

	[Fact]
	public void ALostLevelOffersRetryOrExitAndRetryPlaysItAgain()
	{
		playWithPerks();
		// Losing the only life ends the level, since this save has no extra life.
		snake.OnLifeLost(new DamageInfo());
		runUntil(() => CongaUIController.instance.endLevelIntance && CongaUIController.instance.endLevelIntance.alreadyOpen);
		LevelEndScreen end = CongaUIController.instance.endLevelIntance;
		Assert.Equal("RETRY", button(end, "cashin_btn").getChildByName<TextField>("txt").text);
		Assert.Equal("EXIT", button(end, "gamble_btn").getChildByName<TextField>("txt").text);
		Assert.True(button(end, "fail_3").visible);

		HUD first = HUD.instance;
		click(button(end, "cashin_btn"));
		// A retry reloads the scene, so the test waits for a new HUD with stats set; the play
		// count then reads 2.
		runUntil(() => HUD.instance && HUD.instance != first && HUD.instance.m_LevelStats != null);
		Assert.Equal(2, progress.getLevelProgressForLevelId("guzzleville_2").playCount);
		Assert.Empty(progress.queuedLevelUnlocks);
		Assert.Equal(500, progress.coins);
	}

	[Fact]
	public void ALongerSurvivalLineShowsTheNewBestScore()
	{
		// Must be set before playWithPerks, which loads levelId.
		levelId = "guzzleville_survival_1";
		playWithPerks();
		// Four pickups plus the head give the 5 the best score screen shows.
		for (int i = 0; i < 4; i++) ZombieFollow.instance.OnPickupCivilian("Bob", "civi_1");
		// past the round start's no death time
		runSeconds(4);
		snake.OnLifeLost(new DamageInfo());
		NewBestScoreScreen best = null;
		runUntil(() => (best = (NewBestScoreScreen)Object.FindObjectOfType(typeof(NewBestScoreScreen))) && best.screenActive);
		Assert.Equal("5", best.inner.getChildByName<MovieClip>("zombiecnt_container").getChildByName<TextField>("item_cnt").text);
		Assert.Equal(5, progress.getLevelProgressForLevelId("guzzleville_survival_1").LastLevelStats.maxLengthLastBest);
		click(button(best, "continue_btn"));
		LevelEndScreen end = CongaUIController.instance.endLevelIntance;
		runUntil(() => end.alreadyOpen);
		Assert.Equal("REPLAY", button(end, "cashin_btn").getChildByName<TextField>("txt").text);
	}

	[Fact]
	public void PauseStopsTheLineUntilResumedAndQuitGoesToTheMap()
	{
		playWithPerks();
		// Escape pauses the game; the pause screen's continue and menu buttons are tested in turn.
		EngineHost.PressKey(KeyCode.Escape);
		runUntil(() => PauseManager.g_GamePaused);
		PauseScreen pause = CongaUIController.instance.pauseScreenInstance;
		Assert.True(pause.screenActive);
		Assert.False(ZombieFollow.instance.enabled);
		Assert.Equal("Day 2: Main Street", pause.inner.getChildByName<TextField>("title_txt").text);

		click(button(pause, "continue_btn"));
		runUntil(() => !PauseManager.g_GamePaused);
		Assert.True(ZombieFollow.instance.enabled);
		Assert.False(pause.screenActive);

		click(HUD.instance.screenMc.getChildByName<MovieClip>("pause_btn"));
		runUntil(() => pause.screenActive);
		// The menu button is read from the pause screen's screen clip rather than its inner clip.
		click(pause.screen.getChildByName<MovieClip>("menu_btn"));
		runUntil(() => Application.loadedLevelName == GameConstants.LEVEL_MENU);
	}

	[Fact]
	public void ALevelUnlocksOnceAndOnlyForTheXpLevelItNeedsAndTheTownsLastLevelOpensItsSurvival()
	{
		playWithPerks();
		List<MapLevelInfoVO> levels = MapService.instance.findLevelById("guzzleville_2").parentTown.levels;
		LevelProgressVO third = progress.getLevelProgressForLevelId("guzzleville_3", true);

		// Day 3 needs xp level 2: reached, but it waits for the level.
		Assert.False(levels[1].unlockNextLevel(true));
		Assert.True(third.available && third.isNew);
		Assert.False(third.isUnlocked);
		Assert.Empty(progress.queuedLevelUnlocks);

		progress.xpLevel = 3;
		// Unlocking happens only once: the second call returns false and the queue holds a single
		// entry.
		Assert.True(levels[3].unlockLevel(true));
		Assert.False(levels[3].unlockLevel(true));
		Assert.Equal(new[] { "guzzleville_4" }, progress.queuedLevelUnlocks);

		MapLevelInfoVO survival = MapService.instance.findLevelById("guzzleville_survival_1");
		// The town's last level opens the survival level, and the survival level unlocks nothing
		// further.
		Assert.True(levels[levels.Count - 1].unlockNextLevel());
		Assert.True(progress.getLevelProgressForLevelId(survival.uniqueLevelId).isUnlocked);
		Assert.False(survival.unlockNextLevel());
	}
}
