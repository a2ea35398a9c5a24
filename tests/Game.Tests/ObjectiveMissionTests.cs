/*
 * Checks the missions built on objectives and waves, playing guzzleville levels the way the player
 * would through the MissionTest helpers. While a level loads, each test's extras callback places
 * named civilians or destructable objectives. The test then lowers the mission's target totals
 * relative to the line's current length, so a few eats reach them. exitOpens, with smashing on,
 * eats and brings each objective that becomes the target into the head's way until the mission's
 * portal opens, and enter takes the head through it. The asserts check the seen texts, such as the
 * bar counts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ObjectiveMissionTests : MissionTest
{
	[Fact]
	public void MinesDisarmedByFollowersCompleteTheMinesMission()
	{
		LevelFixture.moving(play("guzzleville_3"), 10);
		DissarmXMinesMission mines = levelMission<DissarmXMinesMission>();
		// One mine under a follower, which steps on it; the blast reaches the drones next to it, never the head.
		foreach (int k in new[] { 3, 6, 9 })
		{
			GameObject m = Object.Instantiate((GameObject)Resources.Load("prefabs/military/Mine"));
			m.transform.position = ZombieFollow.instance.zombieGOs[k].transform.position;
			lapping(40);
		}
		// No blast ended the game.
		Assert.False(SnakeController.instance.isGameOver);
		Assert.Equal(3, mines.missionState.count);
		Assert.True(mines.missionState.completed);
		// The progress message is expected to be shown as well as the completion.
		Assert.Contains("DISARM 3 MINES", seen);
		Assert.Contains("COMPLETED: DISARM 3 MINES", seen);
	}

	/// A civilian of the level, placed by name.
	static CivilianNPC named(string name, Vector3 pos)
	{
		// The civi_2 prefab is instantiated and renamed; the Lawn test checks the level intro
		// picks a civilian by this name.
		GameObject c = Object.Instantiate((GameObject)Resources.Load("prefabs/civi_2"));
		c.name = name;
		c.transform.position = pos;
		return c.GetComponent<CivilianNPC>();
	}

	/// Plays as the player would until the mission's exit portal opens: eats the civilians that
	/// come, smashes each objective that becomes the target; then enters the portal.
	void playToTheExit(ZombieDroneBehaviour head, MissionBehaviour mission)
	{
		// Smashing on: exitOpens also brings each available, unsmashed objective into the head's
		// way every 30th frame.
		LevelExitBehaviour exit = exitOpens(head, mission, true);
		// the objective bars counted down to done
		Assert.Contains("bar 0", seen);
		// enter first asserts the mission is not yet complete; entering the portal completes it.
		enter(exit, head, mission);
	}

	[Fact]
	public void FatCampTurnsTheTargetCountSmashesTheObjectiveAndEatsTheRest()
	{
		ObjectiveDestructableBehaviour target = null;
		ZombieDroneBehaviour head = play("guzzleville_5", () =>
		{
			named("civi_2_a", new Vector3(3, 0, 3));
			named("civi_9_b", new Vector3(-3, 0, 3));
			// Assigned inside the callback, while the level loads, so the test holds the same
			// object the mission targets.
			target = objective("fat_camp", new Vector3(5, 0, -5));
		});
		FatCampMission1 camp = levelMission<FatCampMission1>();
		Assert.Same(camp, manager.activePrimaryMission);
		// Three eats past the current length reach the target count.
		camp.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 3;
		playToTheExit(head, camp);
		Assert.True(target.completed);
		Assert.Contains("MISSION COMPLETE", seen);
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
		// The first total is reached two eats in and the second at four, so the towers become
		// targets one after the other.
		both.objective1.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 2;
		both.objective2.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 4;
		playToTheExit(head, both);
		Assert.True(towers.TrueForAll(t => t.completed));
	}

	[Fact]
	public void TheObjectiveUnderFireOpensTheExitOnceSmashed()
	{
		ObjectiveDestructableBehaviour target = null;
		ZombieDroneBehaviour head = play("guzzleville_8", () => target = objective("depot", new Vector3(5, 0, -5)));
		SingleObjectiveWithMissionWithMillitary depot = levelMission<SingleObjectiveWithMissionWithMillitary>();
		// Six eats past the current length reach the target count.
		depot.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 6;
		playToTheExit(head, depot);
		Assert.True(target.completed);
	}

	[Fact]
	public void TheLawnPartyIntroFocusesItsSoldierAndTheWaveOpensTheExit()
	{
		ZombieDroneBehaviour head = play("guzzleville_6", () =>
		{
			named("narr_soldier_1", new Vector3(3, 0, 3));
			named("narr_soldier_2", new Vector3(-3, 0, 3));
		});
		LawnOfTheDeadMission1 lawn = levelMission<LawnOfTheDeadMission1>();
		// Of the two soldiers placed, the intro is expected to focus the first.
		Assert.Equal("narr_soldier_1", ((LevelIntroBehaviour)Object.FindObjectOfType(typeof(LevelIntroBehaviour))).targetCivilian.name);
		lawn.objectiveTotal = GameDirector.instance.adjustedZombieCount + 4;
		playToTheExit(head, lawn);
		Assert.Contains("MISSION COMPLETE", seen);
	}
}
