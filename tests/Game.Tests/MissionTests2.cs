using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using Xunit;

public class MissionTests2 : GameTest
{
	MissionManagerBehaviour manager { get { return MissionManagerBehaviour.instance; } }

	ZombieDroneBehaviour play(string levelId, System.Action extras = null)
	{
		EngineHost.RegisterPrefab("Prefabs/OffScreenIndicator", () =>
		{
			GameObject i = new GameObject("indicator");
			i.AddComponent<MeshRenderer>();
			i.AddComponent<OffScreenIndicator>();
			return i;
		});
		LevelFixture.load(levelId, extras);
		ZombieDroneBehaviour head = LevelFixture.play();
		EngineHost.SetAxis("Vertical", 1);
		EngineHost.RunFrame();
		EngineHost.SetAxis("Vertical", 0);
		return head;
	}

	T levelMission<T>() where T : MissionBehaviour
	{
		return (T)manager.activeMissions.Find(m => m is T);
	}

	/// Every message the HUD's confirm queue showed, read after each frame.
	readonly List<string> hud = new List<string>();

	void run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			foreach (HUD.ConfirmQueueEntry e in HUD.instance.confirmQueue)
			{
				string t = e.mc.getChildByName<TextField>("txt").text;
				if (!hud.Contains(t)) hud.Add(t);
			}
			EngineHost.RunFrame();
		}
	}

	/// The line moving up, its drones spaced out behind the head as they follow it.
	ZombieDroneBehaviour spreadLine(ZombieDroneBehaviour head, int followers)
	{
		for (int i = 0; i < followers; i++) ZombieFollow.instance.OnPickupCivilian("Bob", "civi_1");
		SnakeController.instance.forceColliderQueue();
		for (int i = 0; i < 40; i++)
		{
			head.transform.position += new Vector3(0, 0, 0.25f);
			EngineHost.RunFrame();
		}
		return head;
	}

	[Fact]
	public void MinesDisarmedByFollowersCompleteTheMinesMission()
	{
		ZombieDroneBehaviour head = spreadLine(play("guzzleville_3"), 10);
		DissarmXMinesMission mines = levelMission<DissarmXMinesMission>();
		// One mine a follower steps on; the blast reaches the drones next to it, never the head.
		foreach (int k in new[] { 3, 6, 9 })
		{
			GameObject m = Object.Instantiate((GameObject)Resources.Load("prefabs/military/Mine"));
			m.transform.position = ZombieFollow.instance.zombieGOs[k].transform.position;
			run(1);
			LevelFixture.trigger(m, ZombieFollow.instance.zombieGOs[k].gameObject);
			run(40);
		}
		Assert.False(SnakeController.instance.isGameOver);
		Assert.Equal(3, mines.missionState.count);
		Assert.True(mines.missionState.completed);
		Assert.Contains("DISARM 3 MINES", hud);
		Assert.Contains("COMPLETED: DISARM 3 MINES", hud);
	}

	/// A civilian of the level, placed by name.
	static CivilianNPC named(string name, Vector3 pos)
	{
		GameObject c = Object.Instantiate((GameObject)Resources.Load("prefabs/civi_2"));
		c.name = name;
		c.transform.position = pos;
		return c.GetComponent<CivilianNPC>();
	}

	/// A destructable objective of the level: smashed by one hit of the head once it is the target.
	static ObjectiveDestructableBehaviour objective(string name, Vector3 pos)
	{
		GameObject o = LevelFixture.placed(name, "Obstacle", pos);
		GameObject gfx = new GameObject("gfx");
		gfx.transform.parent = o.transform;
		gfx.AddComponent<MeshRenderer>();
		gfx.AddComponent<MovieClipBehaviour>();
		ObjectiveDestructableBehaviour d = o.AddComponent<ObjectiveDestructableBehaviour>();
		d.requiredAttacks = 1;
		d.hudIcon = "icon_" + name;
		d.hudObjectiveProgressDesc = "Smash " + name;
		return d;
	}

	/// The counts the HUD's objective progress bars showed.
	readonly List<string> progress = new List<string>();

	void recordProgress()
	{
		DisplayObjectContainer c = HUD.instance.screenMc.getChildByName<MovieClip>("mode_container");
		if (c.numChildren == 0) return;
		string t = ((MovieClip)c.getChildAt(c.numChildren - 1)).getChildByName<TextField>("txt_count").text;
		if (progress.Count == 0 || progress[progress.Count - 1] != t) progress.Add(t);
	}

	/// Plays as the player would until the mission's exit portal opens: eats the civilians that
	/// come, smashes each objective that becomes the target; then enters the portal.
	void playToTheExit(ZombieDroneBehaviour head, MissionBehaviour mission, int frames = 3000)
	{
		LevelExitBehaviour exit = null;
		for (int f = 0; f < frames && exit == null; f++)
		{
			run(1);
			recordProgress();
			if (f % 10 != 0) continue;
			foreach (CivilianNPC civ in GameDirector.instance.civilians.ToArray()) LevelFixture.trigger(head.gameObject, civ.gameObject);
			foreach (ObjectiveDestructableBehaviour o in (ObjectiveDestructableBehaviour[])Object.FindObjectsOfType(typeof(ObjectiveDestructableBehaviour)))
				if (o.isObjectiveAvailable && !o.completed) LevelFixture.collide(o.gameObject, head.gameObject, Vector3.back);
			foreach (LevelExitBehaviour e in (LevelExitBehaviour[])Object.FindObjectsOfType(typeof(LevelExitBehaviour)))
				if (e.isOpen && e.completionMissionOnExit == mission) exit = e;
		}
		Assert.NotNull(exit);
		// the objective bars counted down to done
		Assert.Contains("0", progress);
		Assert.False(mission.missionState.completed);
		LevelFixture.trigger(exit.gameObject, head.gameObject);
		run(1);
		Assert.True(mission.missionState.completed);
		Assert.Contains(mission, manager.completedMissions);
	}

	[Fact]
	public void FatCampTurnsTheTargetCountSmashesTheObjectiveAndEatsTheRest()
	{
		ObjectiveDestructableBehaviour target = null;
		ZombieDroneBehaviour head = play("guzzleville_5", () =>
		{
			named("civi_2_a", new Vector3(3, 0, 3));
			named("civi_9_b", new Vector3(-3, 0, 3));
			target = objective("fat_camp", new Vector3(5, 0, -5));
		});
		FatCampMission1 camp = levelMission<FatCampMission1>();
		Assert.Same(camp, manager.activePrimaryMission);
		camp.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 3;
		playToTheExit(head, camp);
		Assert.True(target.completed);
		Assert.Contains("MISSION COMPLETE", hud);
	}

	[Fact]
	public void TheDoubleCollectionSmashesBothObjectivesInTurn()
	{
		List<ObjectiveDestructableBehaviour> towers = new List<ObjectiveDestructableBehaviour>();
		ZombieDroneBehaviour head = play("guzzleville_9", () =>
		{
			towers.Add(objective("tower_1", new Vector3(5, 0, -5)));
			towers.Add(objective("tower_2", new Vector3(-5, 0, -5)));
		});
		DoubleDestructableCollection both = levelMission<DoubleDestructableCollection>();
		both.objective1.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 2;
		both.objective2.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 4;
		playToTheExit(head, both);
		Assert.True(towers.TrueForAll(t => t.completed));
	}

	/// The plane that drops the mines.
	static void militaryPrefabs()
	{
		EngineHost.RegisterPrefab("prefabs/military/PlaneAnim", () => new GameObject("plane"));
	}

	[Fact]
	public void TheObjectiveUnderFireOpensTheExitOnceSmashed()
	{
		militaryPrefabs();
		ObjectiveDestructableBehaviour target = null;
		ZombieDroneBehaviour head = play("guzzleville_8", () => target = objective("depot", new Vector3(5, 0, -5)));
		SingleObjectiveWithMissionWithMillitary depot = levelMission<SingleObjectiveWithMissionWithMillitary>();
		depot.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 6;
		playToTheExit(head, depot);
		Assert.True(target.completed);
	}

	[Fact]
	public void TheLawnPartyIntroFocusesItsSoldierAndTheWaveOpensTheExit()
	{
		militaryPrefabs();
		ZombieDroneBehaviour head = play("guzzleville_6", () =>
		{
			named("narr_soldier_1", new Vector3(3, 0, 3));
			named("narr_soldier_2", new Vector3(-3, 0, 3));
		});
		LawnOfTheDeadMission1 lawn = levelMission<LawnOfTheDeadMission1>();
		Assert.Equal("narr_soldier_1", ((LevelIntroBehaviour)Object.FindObjectOfType(typeof(LevelIntroBehaviour))).targetCivilian.name);
		lawn.objectiveTotal = GameDirector.instance.adjustedZombieCount + 4;
		playToTheExit(head, lawn);
		Assert.Contains("MISSION COMPLETE", hud);
	}
}
