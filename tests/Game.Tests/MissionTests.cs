/*
 * Plays guzzleville levels through the real frame loop and checks that missions count, complete
 * and report as expected. Each test loads a level with play(), adds any extra missions by name
 * through the manager, and drives the game by placing civilians, pickups, hay or mines in the
 * head's way. run() advances frames and keeps every new confirm message in hud, which the asserts
 * search for completion texts. xUnit makes a new instance for each test, so hud starts empty every
 * time.
 */
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
	/// <summary>
	/// Read from the singleton on each use, so it always gives the manager of the level loaded
	/// last.
	/// </summary>
	MissionManagerBehaviour manager { get { return MissionManagerBehaviour.instance; } }

	/// Loads the level, runs its intro and starts the line moving up; returns the head.
	ZombieDroneBehaviour play(string levelId = "guzzleville_2")
	{
		LevelFixture.load(levelId);
		ZombieDroneBehaviour head = LevelFixture.play();
		// The axis is held for a single frame and then released; from then on the test does no
		// steering of its own beyond the LevelFixture.lap call in run.
		EngineHost.SetAxis("Vertical", 1);
		EngineHost.RunFrame();
		EngineHost.SetAxis("Vertical", 0);
		return head;
	}

	/// Adds the mission of that name as the level adds its missions, with a fresh state.
	MissionBehaviour add(string name)
	{
		// The entry comes from MissionService by name and goes through the same instanceMission
		// call as the level's own missions; the last test shows that call returns null for a
		// second primary.
		return manager.instanceMission(MissionService.instance.getMissionByName(name), new MissionStateVO());
	}

	/// The mission of that class the level added.
	T levelMission<T>() where T : MissionBehaviour
	{
		// Find returns the first active mission of type T, or null; the cast lets null through, so
		// a missing mission only shows up at its first use.
		return (T)manager.activeMissions.Find(m => m is T);
	}

	/// A civilian in the head's way, eaten as the head runs into it.
	void eat(ZombieDroneBehaviour head, string npcName = null, int frames = 20)
	{
		// Placed at LevelFixture.ahead() so the head meets it; the default 20 frames give it time
		// to get there.
		CivilianNPC civ = LevelFixture.civilian(LevelFixture.ahead());
		if (npcName != null) civ.npcName = npcName;
		run(frames);
	}

	/// Every message the HUD showed, read after each frame; the line laps clear of the walls.
	readonly List<string> hud = new List<string>();

	void run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			// The text is read before the frame runs, so what the last frame of one call shows is
			// recorded at the start of the next call.
			string t = confirmText();
			// Only a change from the last recorded entry is added: a message shown for many frames
			// is kept once, but the same text shown again after another one is kept again.
			if (t != null && (hud.Count == 0 || hud[hud.Count - 1] != t)) hud.Add(t);
			EngineHost.RunFrame();
			LevelFixture.lap();
		}
	}

	/// The text of the HUD's generic confirm message, the one the missions report progress with.
	static string confirmText()
	{
		// The first queued confirm entry wins; with an empty queue the top child of
		// confirm_container is read, and null means neither held a message.
		foreach (HUD.ConfirmQueueEntry e in HUD.instance.confirmQueue) return e.mc.getChildByName<TextField>("txt").text;
		DisplayObjectContainer c = HUD.instance.screenMc.getChildByName<MovieClip>("confirm_container");
		return c.numChildren == 0 ? null : ((MovieClip)c.getChildAt(c.numChildren - 1)).getChildByName<TextField>("txt").text;
	}

	[Fact]
	public void EatingCompletesTheKillNameLengthAndComboMissions()
	{
		ZombieDroneBehaviour head = play();
		GetXCombosMission combos = levelMission<GetXCombosMission>();
		MissionBehaviour kill = add("tut_1_kill"), length = add("tut_1_length"), byName = add("day_4_by_name");
		// The line's length before any eating, the base for the length mission's expected count.
		int startZombies = GameDirector.instance.adjustedZombieCount;

		// A named civilian: eating the one called "Fat Steve" is what day_4_by_name waits for.
		eat(head, "Fat Steve");
		Assert.True(byName.missionState.completed);
		Assert.Contains("COMPLETED: EAT FAT STEVE", hud);

		// Each pair is two eats of 20 frames each, back to back, then a 90-frame pause; seven
		// pairs eat 14 civilians.
		for (int pair = 0; pair < 7; pair++)
		{
			eat(head);
			eat(head);
			run(90);
		}
		Assert.Equal(3, combos.missionState.count);
		Assert.True(combos.missionState.completed);
		// Fifteen civilians were eaten in all (Fat Steve plus 14), yet kill is expected to read
		// 10, the number in its completion message.
		Assert.Equal(10, kill.missionState.count);
		Assert.True(kill.missionState.completed);
		Assert.Equal(startZombies + 14, length.missionState.count);
		Assert.True(length.missionState.completed);
		Assert.Contains(length, manager.completedMissions);
		Assert.Contains("COMPLETED: EAT 10 CIVILIANS", hud);
		Assert.Contains("COMPLETED: GROW A CONGA OF 15 ZOMBIES", hud);
	}

	/// The count the HUD's objective progress bar shows.
	static string progressCount()
	{
		DisplayObjectContainer c = HUD.instance.screenMc.getChildByName<MovieClip>("mode_container");
		// The top child of mode_container holds the bar; null when none is shown.
		return c.numChildren == 0 ? null : ((MovieClip)c.getChildAt(c.numChildren - 1)).getChildByName<TextField>("txt_count").text;
	}

	/// Runs frames until an exit portal for the mission is open, then puts it in the head's way;
	/// the head enters it.
	void enterExitPortal(ZombieDroneBehaviour head, MissionBehaviour mission)
	{
		LevelExitBehaviour exit = null;
		// Gives up after 600 frames; with several matching portals open, the last one found wins.
		for (int i = 0; i < 600 && exit == null; i++)
		{
			run(1);
			foreach (LevelExitBehaviour e in (LevelExitBehaviour[])Object.FindObjectsOfType(typeof(LevelExitBehaviour)))
				if (e.isOpen && e.completionMissionOnExit == mission) exit = e;
		}
		Assert.NotNull(exit);
		// The director's exitOpen flag is expected to be set along with the portal.
		Assert.True(GameDirector.instance.exitOpen);
		// An open portal alone does not complete the mission; entering it does.
		Assert.False(mission.missionState.completed);
		exit.transform.position = LevelFixture.ahead();
		// The portal now lies in the head's way; at most 30 frames are allowed for the head to
		// reach it.
		for (int i = 0; i < 30 && !mission.missionState.completed; i++) run(1);
		Assert.True(mission.missionState.completed);
	}

	[Fact]
	public void TheCivilianWaveShowsItsCountAndOpensTheExit()
	{
		ZombieDroneBehaviour head = play();
		SingleCivilianWaveMission wave = levelMission<SingleCivilianWaveMission>();
		Assert.Same(wave, manager.activePrimaryMission);
		// Two eats past the current length reach the total. For a line of 5 the total is 7; after
		// one eat the line is 6, and the bar is expected to read 6, that is objectiveTotal - 1.
		wave.objectiveTotal = GameDirector.instance.adjustedZombieCount + 2;
		eat(head);
		run(30);
		Assert.Equal((wave.objectiveTotal - 1).ToString(), progressCount());
		// The second eat reaches the total, which opens the exit.
		eat(head);
		enterExitPortal(head, wave);
	}

	[Fact]
	public void TheMilitaryWaveOpensTheExitOnItsCount()
	{
		LevelFixture.load("guzzleville_2");
		// The level's own missions are removed and the primary slot cleared, since instanceMission
		// refuses a second primary.
		foreach (MissionBehaviour m in manager.activeMissions) Object.Destroy(m);
		manager.activeMissions.Clear();
		manager.activePrimaryMission = null;
		MissionEntryVO entry = new MissionEntryVO();
		entry.name = "military";
		entry.isPrimary = true;
		// monoBehaviour names the mission class to add, and proporties supplies its field values;
		// the next assert checks objectiveTotal was applied from it.
		entry.monoBehaviour = "SingleCivilianWaveMissionWithMillitary";
		entry.proporties = new Dictionary<string, object> { { "objectiveTotal", 100 } };
		SingleCivilianWaveMissionWithMillitary military = (SingleCivilianWaveMissionWithMillitary)manager.instanceMission(entry, new MissionStateVO());
		Assert.Equal(100, military.objectiveTotal);
		ZombieDroneBehaviour head = LevelFixture.play();
		// Unlike play(), the axis is left held after the level starts.
		EngineHost.SetAxis("Vertical", 1);
		run(60);
		// One eat past the current length reaches the total.
		military.objectiveTotal = GameDirector.instance.adjustedZombieCount + 1;
		eat(head);
		enterExitPortal(head, military);
	}

	[Fact]
	public void PickupsDisarmedMinesDestroyedObjectsAndUsedPerksCountTowardsTheirMissions()
	{
		// Gives slots_container a PerkSlotIcon child, the slot clicked below.
		MovieClip.artChildren["slots_container"] = new[] { "PerkSlotIcon" };
		// Saved before the level loads: two fast_zombie_1 perks held in slot 0, under the key the
		// game's progress is stored in.
		PlayerPrefs.SetString("PlayerProgressVO_local", "{\"purchasedItems\": {\"fast_zombie_1\": {\"itemId\": \"fast_zombie_1\", \"count\": 2, \"slotId\": 0}}}");
		ZombieDroneBehaviour head = play("guzzleville_3");
		MissionBehaviour mines = levelMission<DissarmXMinesMission>(), perks = levelMission<UseXPerksMission>();
		MissionBehaviour pickups = add("day_2_pickups"), destroy = add("day_4_destroy"), blank = add("day_4_blank");
		// Six followers are added directly; the mine step below uses zombieGOs[5], the sixth.
		for (int i = 0; i < 6; i++) ZombieFollow.instance.OnPickupCivilian("Bob", "civi_1");
		run(5);
		DisplayObject slot = HUD.instance.screenMc.getChildByName<MovieClip>("slots_container").getChildAt(0);
		slot.dispatchEvent(new pumpkin.events.MouseEvent(pumpkin.events.MouseEvent.CLICK));
		run(5);
		Assert.True(perks.missionState.completed);
		Assert.Contains("COMPLETED: USE 1 FAST ZOMBIES", hud);

		for (int i = 0; i < 5; i++)
		{
			PickupBehaviour pickup = PickupBehaviour.spawnRandomPickupAtPos(head.transform.position, head.transform.position, "civ", false).GetComponent<PickupBehaviour>();
			// Only the first pickup is a burger_1; the other four are can_1, and the count is
			// expected to be 4 and not yet complete.
			pickup.setPickupEntry(StoreService.instance.getPickup(i == 0 ? "burger_1" : "can_1"));
			// 20 frames let the dropped pickup land before it is moved.
			run(20);
			// landed: in the head's way
			pickup.transform.position = LevelFixture.ahead();
			run(40);
		}
		Assert.Equal(4, pickups.missionState.count);
		Assert.False(pickups.missionState.completed);


		for (int i = 0; i < 5; i++)
		{
			// Placed 1.5 ahead with the "Destructable" tag and a renderer child; with
			// requireZombies at 0 the line's length is no bar to smashing it.
			GameObject hay = LevelFixture.placed("hay", "Destructable", LevelFixture.ahead(1.5f));
			new GameObject("gfx").AddComponent<MeshRenderer>().transform.parent = hay.transform;
			hay.AddComponent<HayBailBehaviour>().requireZombies = 0;
			run(40);
		}
		Assert.Equal(5, destroy.missionState.count);
		Assert.True(destroy.missionState.completed);

		// None of the above counts for day_4_blank.
		Assert.False(blank.missionState.completed);

		ZombieDroneBehaviour follower = ZombieFollow.instance.zombieGOs[5];
		GameObject m = Object.Instantiate((GameObject)Resources.Load("prefabs/military/Mine"));
		// it lands under a follower, which steps on it
		m.transform.position = follower.transform.position;
		run(40);
		Assert.Equal(1, mines.missionState.count);
		Assert.False(mines.missionState.completed);
	}

	[Fact]
	public void ASecondPrimaryIsRefusedAndASavedCompletionNeverReverts()
	{
		play();
		Assert.Null(manager.instanceMission(MissionService.instance.getMissionByName("day_3_primary"), new MissionStateVO()));
		MissionStateVO saved = new MissionStateVO();
		saved.completed = true;
		MissionBehaviour kill = manager.instanceMission(MissionService.instance.getMissionByName("tut_1_kill"), saved);
		run(2);
		Assert.True(kill.m_Complete);
		// A saved completion is kept as it is: the count stays 0.
		Assert.Equal(0, saved.count);
		// Completing again and then failing through the dev call leave it complete, and
		// completedMissions lists it once.
		kill.completeMission();
		kill.dev_failMission();
		run(2);
		Assert.True(kill.m_Complete);
		Assert.Single(manager.completedMissions.FindAll(m => m == kill));
	}
}
