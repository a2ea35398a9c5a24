/*
 * Plays survival and skirmish rounds, Dead Wood's hay and objective, the supermarket checkout and
 * the end boss tank through the MissionTest helpers. Each test builds the level objects its
 * mission needs in the extras callback while the level loads. It then lowers the mission's totals
 * and plays with eatUntil or exitOpens until a HUD text appears or the exit opens. pickUp drops a
 * pickup and then moves it into the head's way. The boss test first registers factories for the
 * prefabs the fight loads.
 */
using UnityEngine;
using Xunit;

public class SkirmishAndBossMissionTests : MissionTest
{
	/// Drops a pickup of the selector next to the head; once landed it lies in the head's way and the head takes it.
	void pickUp(ZombieDroneBehaviour head, string selector)
	{
		// The pickup is spawned at the head with Vector3.right added to the second position.
		GameObject p = PickupBehaviour.spawnRandomPickupAtPos(head.transform.position, head.transform.position + Vector3.right, selector);
		// Lapping for 20 frames lets the pickup land before it is moved ahead.
		lapping(20);
		p.transform.position = LevelFixture.ahead();
		// Once taken the pickup is destroyed, and Unity's destroyed-object test on p ends the loop
		// early; at most 30 frames run.
		for (int f = 0; f < 30 && p; f++) run(1);
	}

	[Fact]
	public void SurvivalSkirmishRoundsEndWhenTheLineReachesTheRoundTarget()
	{
		ZombieDroneBehaviour head = play("guzzleville_survival_1");
		// The level's first active mission is expected to be the survival skirmish.
		Assert.IsType<Skirmish1Mission>(manager.activeMissions[0]);
		run(5);
		// The round's opening line comes before the head is there to say it.
		int start = GameDirector.instance.adjustedZombieCount;
		eatUntil(head, () => seen.Contains("Got 'em all for this round!"));
		// Ending the round is expected to take at least 11 more followers.
		Assert.True(GameDirector.instance.adjustedZombieCount >= start + 11);
		// 300 frames give the next round time to announce itself.
		run(300);
		Assert.Contains("Round 2! Get eating!", seen);
	}

	[Fact]
	public void ASkirmishRunOfTheTownWaitsForPlayThenPlaysRounds()
	{
		// run as the skirmish screen plays a map level
		LevelFixture.load("guzzleville_2", () => CoreApplication.instance.currentLevelOptions = new CustomMapLevelInfoVO { mapLevelInfo = MapService.instance.findLevelById("guzzleville_2"), isSkirmish = true });
		ZnakeSkirmish1Mission skirmish = Assert.IsType<ZnakeSkirmish1Mission>(Assert.Single(manager.activeMissions));
		EngineHost.RunFrames(120);
		// After 120 frames there is still no head; setting ready lets play begin.
		Assert.Null(SnakeController.instance.currentHead);
		skirmish.ready = true;
		ZombieDroneBehaviour head = go();
		eatUntil(head, () => seen.Contains("Got 'em all for this round!"));
	}

	[Fact]
	public void DeadWoodCollectsTheHayThenSmashesTheObjective()
	{
		ObjectiveDestructableBehaviour target = null;
		ZombieDroneBehaviour head = play("guzzleville_4", () => target = objective("barn", new Vector3(5, 0, -5)));
		DeadWoodMission wood = levelMission<DeadWoodMission>();
		Assert.Same(wood, manager.activePrimaryMission);
		// The hay pickup selector is active only while this mission runs; once it completes it is
		// expected to be gone.
		Assert.Contains("hay_destroy", manager.activePickupSelectors);
		// Two hay pickups finish the collection; the objective's target is two eats past the
		// current length.
		wood.collectTargetTotal = 2;
		wood.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 2;
		pickUp(head, "hay_destroy");
		lapping(40);
		// After one hay the bar reads 1.
		Assert.Contains("bar 1", seen);
		pickUp(head, "hay_destroy");
		LevelExitBehaviour exit = exitOpens(head, wood, true);
		Assert.True(target.completed);
		enter(exit, head, wood);
		Assert.DoesNotContain("hay_destroy", manager.activePickupSelectors);
	}

	[Fact]
	public void TheCheckoutMissionTakesTheCollectedItemsThroughATillAndOpensTheExit()
	{
		CheckoutBehaviour till = null;
		ZombieDroneBehaviour head = play("guzzleville_3", () =>
		{
			// The till is built from parts: an indicator clip, a PickupTarget one unit forward,
			// and a trigger child with a TriggerProxyBehaviour; CheckoutBehaviour is added last,
			// once those children exist.
			GameObject c = LevelFixture.placed("till", "Untagged", new Vector3(4, 0, 4));
			gfx<StaticMovieClipBehaviour>(c, "indicator");
			child(c, "PickupTarget").transform.position += Vector3.forward;
			GameObject proxy = LevelFixture.placed("trigger", "Trigger", c.transform.position, true);
			proxy.transform.parent = c.transform;
			proxy.AddComponent<TriggerProxyBehaviour>();
			till = c.AddComponent<CheckoutBehaviour>();
		});
		SingleSupermarketCheckoutMission shop = levelMission<SingleSupermarketCheckoutMission>();
		// The till is expected to be linked to the level's checkout mission.
		Assert.Same(shop, till.supermarketMission);
		shop.objectiveTotal = 1;
		pickUp(head, "supermarket_checkout");
		lapping(40);
		// Carrying one collected item makes the till's checkout active.
		Assert.True(till.checkoutActive);
		// the till's trigger in the head's way
		till.transform.FindChild("trigger").position = LevelFixture.ahead();
		// With its trigger in the way, the head passes through the till while heading for the
		// exit.
		enterExit(head, shop);
		Assert.Equal(1, shop.pickupsCheckedOut);
		Assert.Contains("bar 1", seen);
		Assert.Contains("MISSION COMPLETE", seen);
	}

	[Fact]
	public void TheEndBossFightWearsTheTankDownThenTheBossAndTheLastHumansOpenTheExit()
	{
		// Factories for the boss and its shadow are registered before the level loads; the boss
		// built here carries an ObjectiveDestructableBehaviour already available as a target.
		EngineHost.RegisterPrefab("prefabs/military/NakeBoss_1", () =>
		{
			GameObject b = new GameObject("NakeBoss_1");
			b.AddComponent<SphereCollider>();
			gfx<MovieClipBehaviour>(b);
			b.AddComponent<ObjectiveDestructableBehaviour>().isObjectiveAvailable = true;
			return b;
		});
		EngineHost.RegisterPrefab("prefabs/military/NakeBoss_1_shadow", () => new GameObject("NakeBoss_1_shadow"));
		TankBossBehaviour boss = null;
		ZombieDroneBehaviour head = play("guzzleville_10", () =>
		{
			// The tank gets marker0 at its own spot, marker1 at (4, 0, 6) and two trigger spheres
			// named runoverTrigger0 and runoverTrigger1.
			GameObject t = LevelFixture.placed("tank", "Enemy", new Vector3(-4, 0, 6));
			gfx<MovieClipBehaviour>(t).AddComponent<TopDownSortBehaivour>();
			child(t, "marker0");
			child(t, "marker1").transform.position = new Vector3(4, 0, 6);
			foreach (string n in new[] { "runoverTrigger0", "runoverTrigger1" })
				child(t, n).AddComponent<SphereCollider>().isTrigger = true;
			boss = t.AddComponent<TankBossBehaviour>();
		});
		EndBossMission1 fight = levelMission<EndBossMission1>();
		boss.totalDamage = 60;
		// The tank holds still where it is put: in the head's way each 40th frame (it takes a hit a second), as is the boss once out.
		boss.tankMoveEnabled = false;
		int frame = 0;
		eatUntil(head, () =>
		{
			// frame starts at 0, so the first check already moves them; the tank is moved only
			// while its collider is enabled, the boss only until it is completed.
			if (frame++ % 40 == 0)
			{
				if (boss.collider.enabled) boss.transform.position = LevelFixture.ahead(1.2f);
				if (boss.nakedGuy && !boss.nakedGuy.completed) boss.nakedGuy.transform.position = LevelFixture.ahead(1.2f);
			}
			return seen.Contains("LEVEL COMPLETE!");
		}, 6000);
		Assert.True(boss.tankDestroyed);
		Assert.Contains("That's the end of the tank! Grab the loot!", seen);
		// The tank has to be destroyed and its loot line shown before the exit is entered.
		enterExit(head, fight);
	}
}
