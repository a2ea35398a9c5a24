using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using Xunit;

public class MissionTests3 : GameTest
{
	MissionManagerBehaviour manager { get { return MissionManagerBehaviour.instance; } }

	/// Loads the level and plays until the head moves.
	ZombieDroneBehaviour play(string levelId, System.Action extras = null)
	{
		EngineHost.RegisterPrefab("Prefabs/OffScreenIndicator", () =>
		{
			GameObject i = new GameObject("indicator");
			i.AddComponent<MeshRenderer>();
			i.AddComponent<OffScreenIndicator>();
			return i;
		});
		EngineHost.RegisterPrefab("prefabs/military/PlaneAnim", () => new GameObject("plane"));
		LevelFixture.load(levelId, extras);
		return go();
	}

	/// Plays until the player has control and sets the line moving up.
	static ZombieDroneBehaviour go()
	{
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

	/// What the HUD showed while frames ran: confirm messages, the head's speech, objective bar counts.
	readonly List<string> seen = new List<string>();

	void see(string t)
	{
		if (t != null && !seen.Contains(t)) seen.Add(t);
	}

	void run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.RunFrame();
			foreach (HUD.ConfirmQueueEntry e in HUD.instance.confirmQueue) see(e.mc.getChildByName<TextField>("txt").text);
			if (NarritiveSpeechBehaviour.g_confirmation) see(NarritiveSpeechBehaviour.g_confirmation.txtField.text);
			DisplayObjectContainer c = HUD.instance.screenMc.getChildByName<MovieClip>("mode_container");
			if (c.numChildren > 0) see("bar " + ((MovieClip)c.getChildAt(c.numChildren - 1)).getChildByName<TextField>("txt_count").text);
		}
	}

	/// Runs frames, the head eating every civilian there is each 10th, until done holds.
	void eatUntil(ZombieDroneBehaviour head, System.Func<bool> done, int frames = 3000)
	{
		for (int f = 0; f < frames && !done(); f++)
		{
			run(1);
			if (f % 10 == 0)
				foreach (CivilianNPC civ in GameDirector.instance.civilians.ToArray()) LevelFixture.trigger(head.gameObject, civ.gameObject);
		}
		Assert.True(done(), string.Join("|", seen));
	}

	static GameObject child(GameObject parent, string name)
	{
		GameObject c = new GameObject(name);
		c.transform.parent = parent.transform;
		c.transform.position = parent.transform.position;
		return c;
	}

	/// Runs frames until the mission's exit portal opens; the head then enters it.
	void enterExit(ZombieDroneBehaviour head, MissionBehaviour mission)
	{
		LevelExitBehaviour exit = null;
		eatUntil(head, () =>
		{
			foreach (LevelExitBehaviour e in (LevelExitBehaviour[])Object.FindObjectsOfType(typeof(LevelExitBehaviour)))
				if (e.isOpen && e.completionMissionOnExit == mission) exit = e;
			return exit != null;
		});
		Assert.False(mission.missionState.completed);
		LevelFixture.trigger(exit.gameObject, head.gameObject);
		run(1);
		Assert.True(mission.missionState.completed);
		Assert.Contains(mission, manager.completedMissions);
	}

	/// Drops a pickup of the selector next to the head; the head takes it once it landed.
	void pickUp(ZombieDroneBehaviour head, string selector)
	{
		GameObject p = PickupBehaviour.spawnRandomPickupAtPos(head.transform.position, head.transform.position + Vector3.right, selector);
		run(60);
		LevelFixture.trigger(p, head.gameObject);
		run(1);
	}

	[Fact]
	public void SurvivalSkirmishRoundsEndWhenTheLineReachesTheRoundTarget()
	{
		ZombieDroneBehaviour head = play("guzzleville_survival_1");
		Assert.IsType<Skirmish1Mission>(manager.activeMissions[0]);
		run(5);
		// The round's opening line comes before the head is there to say it.
		int start = GameDirector.instance.adjustedZombieCount;
		eatUntil(head, () => seen.Contains("Got 'em all for this round!"));
		Assert.True(GameDirector.instance.adjustedZombieCount >= start + 11);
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
		Assert.Null(SnakeController.instance.currentHead);
		skirmish.ready = true;
		ZombieDroneBehaviour head = go();
		eatUntil(head, () => seen.Contains("Got 'em all for this round!"));
	}

	[Fact]
	public void DeadWoodCollectsTheHayThenSmashesTheObjective()
	{
		ObjectiveDestructableBehaviour target = null;
		ZombieDroneBehaviour head = play("guzzleville_4", () =>
		{
			GameObject o = LevelFixture.placed("barn", "Obstacle", new Vector3(5, 0, -5));
			child(o, "gfx").AddComponent<MeshRenderer>();
			o.transform.FindChild("gfx").gameObject.AddComponent<MovieClipBehaviour>();
			target = o.AddComponent<ObjectiveDestructableBehaviour>();
			target.requiredAttacks = 1;
		});
		DeadWoodMission wood = levelMission<DeadWoodMission>();
		Assert.Same(wood, manager.activePrimaryMission);
		Assert.Contains("hay_destroy", manager.activePickupSelectors);
		wood.collectTargetTotal = 2;
		wood.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 2;
		pickUp(head, "hay_destroy");
		run(40);
		Assert.Contains("bar 1", seen);
		pickUp(head, "hay_destroy");
		eatUntil(head, () =>
		{
			if (target.isObjectiveAvailable && !target.completed) LevelFixture.collide(target.gameObject, head.gameObject, Vector3.back);
			return target.completed;
		});
		enterExit(head, wood);
		Assert.DoesNotContain("hay_destroy", manager.activePickupSelectors);
	}

	[Fact]
	public void TheCheckoutMissionTakesTheCollectedItemsThroughATillAndOpensTheExit()
	{
		CheckoutBehaviour till = null;
		ZombieDroneBehaviour head = play("guzzleville_3", () =>
		{
			GameObject c = LevelFixture.placed("till", "Untagged", new Vector3(4, 0, 4));
			GameObject ind = child(c, "indicator");
			ind.AddComponent<MeshRenderer>();
			ind.AddComponent<StaticMovieClipBehaviour>();
			child(c, "PickupTarget").transform.position += Vector3.forward;
			GameObject proxy = LevelFixture.placed("trigger", "Trigger", c.transform.position, true);
			proxy.transform.parent = c.transform;
			proxy.AddComponent<TriggerProxyBehaviour>();
			till = c.AddComponent<CheckoutBehaviour>();
			// the pickup art sorts itself on screen
			EngineHost.RegisterPrefab(GameConstants.PICKUP_TEMPLATE, () =>
			{
				GameObject p = new GameObject("pickup");
				p.AddComponent<SphereCollider>().isTrigger = true;
				child(p, "gfx").AddComponent<StaticMovieClipBehaviour>().gameObject.AddComponent<TopDownSortBehaivour>();
				p.AddComponent<PickupBehaviour>();
				return p;
			});
		});
		SingleSupermarketCheckoutMission shop = levelMission<SingleSupermarketCheckoutMission>();
		Assert.Same(shop, till.supermarketMission);
		shop.objectiveTotal = 1;
		pickUp(head, "supermarket_checkout");
		run(40);
		Assert.True(till.checkoutActive);
		LevelFixture.trigger(till.transform.FindChild("trigger").gameObject, head.gameObject);
		enterExit(head, shop);
		Assert.Equal(1, shop.pickupsCheckedOut);
		Assert.Contains("bar 1", seen);
		Assert.Contains("MISSION COMPLETE", seen);
	}


	static GameObject withGfx<T>(string name) where T : Component
	{
		GameObject g = new GameObject(name);
		g.AddComponent<SphereCollider>();
		GameObject gfx = child(g, "gfx");
		gfx.AddComponent<MeshRenderer>();
		gfx.AddComponent<T>();
		return g;
	}

	[Fact]
	public void TheEndBossFightWearsTheTankDownThenTheBossAndTheLastHumansOpenTheExit()
	{
		EngineHost.RegisterPrefab("prefabs/military/NakeBoss_1", () => { GameObject b = withGfx<MovieClipBehaviour>("NakeBoss_1"); b.AddComponent<ObjectiveDestructableBehaviour>().isObjectiveAvailable = true; return b; });
		EngineHost.RegisterPrefab("prefabs/military/NakeBoss_1_shadow", () => new GameObject("NakeBoss_1_shadow"));
		TankBossBehaviour boss = null;
		ZombieDroneBehaviour head = play("guzzleville_10", () =>
		{
			GameObject t = LevelFixture.placed("tank", "Enemy", new Vector3(-4, 0, 6));
			GameObject gfx = child(t, "gfx");
			gfx.AddComponent<MeshRenderer>();
			gfx.AddComponent<MovieClipBehaviour>();
			gfx.AddComponent<TopDownSortBehaivour>();
			child(t, "marker0");
			child(t, "marker1").transform.position = new Vector3(4, 0, 6);
			foreach (string n in new[] { "runoverTrigger0", "runoverTrigger1" })
				child(t, n).AddComponent<SphereCollider>().isTrigger = true;
			boss = t.AddComponent<TankBossBehaviour>();
		});
		EndBossMission1 fight = levelMission<EndBossMission1>();
		boss.totalDamage = 60;
		eatUntil(head, () =>
		{
			if (boss.collider.enabled) LevelFixture.collide(boss.gameObject, head.gameObject, Vector3.back);
			if (boss.nakedGuy && !boss.nakedGuy.completed) LevelFixture.collide(boss.nakedGuy.gameObject, head.gameObject, Vector3.back);
			return seen.Contains("LEVEL COMPLETE!");
		}, 6000);
		Assert.True(boss.tankDestroyed);
		Assert.Contains("That's the end of the tank! Grab the loot!", seen);
		enterExit(head, fight);
	}
}
