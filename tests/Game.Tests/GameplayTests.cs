using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using Xunit;

public class GameplayTests : GameTest
{
	SnakeController snake { get { return SnakeController.instance; } }

	ZombieDroneBehaviour startLevel()
	{
		LevelFixture.load();
		ZombieDroneBehaviour head = LevelFixture.play();
		Assert.NotNull(head);
		return head;
	}

	void swipe(Vector2 from, Vector2 step)
	{
		for (int i = 0; i < 6; i++)
		{
			Touch t = new Touch();
			t.position = from + step * i;
			EngineHost.SetTouches(t);
			EngineHost.RunFrame();
		}
		EngineHost.SetTouches();
		EngineHost.RunFrame();
	}

	/// A civilian at pos that has started.
	static CivilianNPC civilian(Vector3 pos, int n = 1)
	{
		CivilianNPC civ = LevelFixture.civilian(pos, n);
		EngineHost.RunFrame();
		return civ;
	}

	/// Eats the civilian with the head and runs the frames the kill takes to be counted.
	static void eat(ZombieDroneBehaviour head, CivilianNPC civ, int frames = 20)
	{
		LevelFixture.trigger(head.gameObject, civ.gameObject);
		EngineHost.RunFrames(frames);
	}

	[Fact]
	public void ASwipeOrKeyTurnsTheCongaLineAndTheLineFollowsItsHead()
	{
		ZombieDroneBehaviour head = startLevel();

		swipe(new Vector2(500, 300), new Vector2(0, 20));
		Assert.Equal(new Vector3(0, 0, 1), snake.m_PlayerMoveVec);
		Assert.True(head.rigidbody.velocity.z > 0);

		EngineHost.SetAxis("Horizontal", 1);
		EngineHost.RunFrame();
		EngineHost.SetAxis("Horizontal", 0);
		Assert.Equal(new Vector3(1, 0, 0), snake.m_PlayerMoveVec);

		// Straight back is refused.
		swipe(new Vector2(500, 300), new Vector2(-20, 0));
		Assert.Equal(new Vector3(1, 0, 0), snake.m_PlayerMoveVec);
		Assert.False(snake.lastGestureMoveWasValue);

		ZombieFollow.instance.OnPickupCivilian("Bob", "civi_1");
		ZombieFollow.instance.OnPickupCivilian("Sue", "civi_2");
		Vector3 start = head.transform.position;
		for (int i = 1; i <= 20; i++)
		{
			head.transform.position = start + new Vector3(0.25f * i, 0, 0);
			EngineHost.RunFrame();
		}
		List<Transform> segments = ZombieFollow.instance.segments;
		Assert.Equal(2, segments.Count);
		float spacing = ZombieFollow.instance.segmentSpacing;
		Assert.InRange(head.transform.position.x - segments[0].position.x, spacing * 0.5f, spacing * 1.5f);
		Assert.InRange(segments[0].position.x - segments[1].position.x, spacing * 0.5f, spacing * 1.5f);
		Assert.Equal(start.z, segments[1].position.z, 3);
	}

	[Fact]
	public void EatingACivilianAddsAZombieCountsAKillAndBuildsACombo()
	{
		ZombieDroneBehaviour head = startLevel();
		EngineHost.SetAxis("Vertical", 1);
		EngineHost.RunFrame();
		int kills = 0;
		snake.eventDispatcher.addEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, delegate { kills++; });
		DisplayObjectContainer feedback = HUD.instance.screenMc.getChildByName<MovieClip>("feedback_confirm_container");
		List<string> messages = new List<string>();

		for (int i = 0; i < 9; i++)
		{
			Assert.Empty(GameDirector.instance.pickups);
			CivilianNPC civ = civilian(head.transform.position, 1 + i % 3);
			// The last one always drops pickups, the others never.
			civ.destroyPickupChance = i == 8 ? 0 : 100;
			civ.m_CurrPanicPickupCount = 0;
			eat(head, civ);
			if (feedback.numChildren > 0) messages.Add(feedback.getChildAt(feedback.numChildren - 1).name);
		}
		Assert.NotEmpty(GameDirector.instance.pickups);

		Assert.Equal(9, kills);
		Assert.Equal(9, ZombieFollow.instance.zombieGOs.Count);
		Assert.Equal(9, HUD.instance.m_LevelStats.civiliansCollected);
		Assert.Equal(9, ComboManagerBehaviour.instance.comboAmount);
		Assert.Contains("DoubleKill", messages);
		Assert.Contains("MegaKill", messages);
		Assert.Contains("GoresomeAnim", messages);
	}

	static bool played(params string[] sounds)
	{
		foreach (string s in sounds)
		{
			float t;
			if (GameSoundManager.instance.lastPlayTime.TryGetValue(s, out t) && t >= 0) return true;
		}
		return false;
	}

	[Fact]
	public void CiviliansNearTheHeadPanicScreamAndCarryTheirNames()
	{
		ZombieDroneBehaviour head = startLevel();
		// A civilian screams at most once in 1 to 6 seconds, from the level start.
		EngineHost.RunFrames(200);
		CivilianNPC far = LevelFixture.civilian(head.transform.position + new Vector3(15, 0, 0), 1);
		CivilianNPC near = LevelFixture.civilian(head.transform.position + new Vector3(3, 0, 0), 2);
		for (int i = 0; i < 300 && !played(SfxConstants.SFX_HUMAN_PANIC_FEMALE_ALL); i++) EngineHost.RunFrame();

		Assert.True(played(SfxConstants.SFX_HUMAN_PANIC_FEMALE_ALL));
		Assert.Equal(CivilianNPC.STATE_PANIC, near.npcState);
		EngineHost.RunFrame();
		Assert.Equal(near.panicSpeed, near.rigidbody.velocity.magnitude, 3);
		Assert.NotEqual(CivilianNPC.STATE_PANIC, far.npcState);
		Assert.Contains(far.npcName, new[] { "Bob Smith", "Gary Hull" });
		Assert.Contains(near.npcName, new[] { "Jane Doe", "Sue Ellen" });
	}

	ZombieDroneBehaviour movingLine(int followers)
	{
		return LevelFixture.moving(startLevel(), followers);
	}


	[Fact]
	public void HittingAWallOrItsOwnLineHeadOnEndsTheRunAndBreaksTheLine()
	{
		ZombieDroneBehaviour head = movingLine(4);
		GameObject wall = LevelFixture.placed("wall", "Obstacle", head.transform.position + Vector3.forward);
		List<ZombieDroneBehaviour> line = ZombieFollow.instance.zombieGOs;

		// A glancing hit, and touching the zombies right behind the head, are ignored.
		LevelFixture.collide(head.gameObject, wall, Vector3.right);
		LevelFixture.collide(head.gameObject, line[1].gameObject, Vector3.back);
		Assert.False(snake.isGameOver);

		LevelFixture.collide(head.gameObject, line[3].gameObject, Vector3.back);
		Assert.True(snake.isGameOver);
		Assert.False(snake.playerInputEnabled);
		EngineHost.RunFrames(30);
		Assert.False(head);
		Assert.False(line[3]);
	}

	[Fact]
	public void ALifeIsLostOnlyAfterTheStartAndNotWhileTheNoDeathTimerRuns()
	{
		LevelFixture.load();
		DamageInfo hit = new DamageInfo();
		snake.OnLifeLost(hit);
		Assert.False(snake.isGameOver);

		ZombieDroneBehaviour head = LevelFixture.moving(LevelFixture.play(), 0);
		GameObject wall = LevelFixture.placed("wall", "Obstacle", head.transform.position + Vector3.forward);
		snake.setNoDeathForSeconds(1);
		LevelFixture.collide(head.gameObject, wall, Vector3.back);
		Assert.False(snake.isGameOver);

		// The hit's slow motion stretches the timer's second.
		EngineHost.RunFrames(150);
		LevelFixture.collide(head.gameObject, wall, Vector3.back);
		Assert.True(snake.isGameOver);
	}

	[Fact]
	public void ACombo2_5SecondsAfterTheLastKillEndsAndKeepsTheBest()
	{
		LevelFixture.load();
		ComboManagerBehaviour combo = ComboManagerBehaviour.instance;
		LevelStatsVO stats = HUD.instance.m_LevelStats;

		combo.AddCivilian();
		EngineHost.RunFrames(60);
		combo.AddCivilian();
		EngineHost.RunFrames(70);
		combo.AddCivilian();
		Assert.Equal(3, combo.comboAmount);
		Assert.Equal(1, stats.lastX2Combos);
		Assert.Equal(1 + 2 + 3, stats.totalCombos);

		EngineHost.RunFrames(80);
		Assert.Equal(0, combo.comboAmount);
		Assert.Equal(3, combo.bestComboAmount);
	}

	[Fact]
	public void AMineKillsTheHeadAndIsDisarmedByAFollower()
	{
		LevelFixture.registerPrefabs();
		ZombieDroneBehaviour head = movingLine(4);
		ZombieDroneBehaviour follower = ZombieFollow.instance.zombieGOs[3];

		GameObject m1 = Object.Instantiate((GameObject)Resources.Load("prefabs/military/Mine"));
		m1.transform.position = follower.transform.position;
		EngineHost.RunFrame();
		LevelFixture.trigger(m1, follower.gameObject);
		EngineHost.RunFrames(3);
		Assert.True(m1.GetComponent<MineBehaivour>().statDisarmed);
		Assert.Equal(1, HUD.instance.m_MinesDissarmed);
		Assert.False(snake.isGameOver);

		GameObject m2 = Object.Instantiate((GameObject)Resources.Load("prefabs/military/Mine"));
		m2.transform.position = head.transform.position;
		EngineHost.RunFrame();
		LevelFixture.trigger(m2, head.gameObject);
		EngineHost.RunFrames(3);
		Assert.True(snake.isGameOver);
		Assert.Equal(2, HUD.instance.m_LevelStats.minesDetonated);
	}

	static PickupBehaviour dropPickup(Vector3 pos)
	{
		return PickupBehaviour.spawnRandomPickupAtPos(pos, pos, "civ", false).GetComponent<PickupBehaviour>();
	}

	[Fact]
	public void TheHeadEatsALandedPickupAndTheMagnetPullsNearOnesIn()
	{
		ZombieDroneBehaviour head = movingLine(1);
		ZombieDroneBehaviour follower = ZombieFollow.instance.zombieGOs[0];
		PickupBehaviour pickup = dropPickup(head.transform.position + Vector3.right);
		EngineHost.RunFrame();
		LevelFixture.trigger(pickup.gameObject, head.gameObject);
		Assert.Empty(HUD.instance.m_PickupsCollected);

		EngineHost.RunFrames(20);
		LevelFixture.trigger(pickup.gameObject, follower.gameObject);
		Assert.Empty(HUD.instance.m_PickupsCollected);
		LevelFixture.trigger(pickup.gameObject, head.transform.FindChild("zomtrigger").gameObject);
		EngineHost.RunFrame();
		Assert.Equal(new[] { pickup.itemEntry.name }, HUD.instance.m_PickupsCollected);
		Assert.Equal(1, HUD.instance.m_LevelStats.pickupsCollectedTotal);
		Assert.False(pickup);
		Assert.Empty(GameDirector.instance.pickups);

		head.gameObject.AddComponent<MagneticPickupBehaviour>();
		PickupBehaviour near = dropPickup(head.transform.position + new Vector3(3, 0, 0));
		PickupBehaviour far = dropPickup(head.transform.position + new Vector3(6, 0, 0));
		EngineHost.RunFrames(60);
		Assert.InRange((near.transform.position - head.transform.position).magnitude, 0f, 1f);
		Assert.False(far.GetComponent<MagneticPickupBehaviourTweener>());
	}

	[Fact]
	public void AHayBaleTurnsTheLineAsideUntilEnoughZombiesThenBreaks()
	{
		ZombieDroneBehaviour head = movingLine(0);
		GameObject hay = LevelFixture.placed("hay", "Obstacle", head.transform.position + Vector3.forward);
		GameObject gfx = new GameObject("gfx");
		gfx.transform.parent = hay.transform;
		gfx.AddComponent<MeshRenderer>();
		HayBailBehaviour bale = hay.AddComponent<HayBailBehaviour>();
		bale.requireZombies = 5;
		List<string> destroyed = new List<string>();
		snake.eventDispatcher.addEventListener(DestroyObjectEvent.DESTROY_OBJECT_EVENT, e => destroyed.Add(((DestroyObjectEvent)e).destoryedObjectType));
		EngineHost.RunFrame();

		LevelFixture.collide(hay, head.gameObject, Vector3.forward);
		EngineHost.RunFrames(40);
		Assert.True(hay);
		// With no input for a second, the line turns aside.
		Assert.Equal(1f, Mathf.Abs(snake.m_PlayerMoveVec.x));

		bale.requireZombies = 0;
		LevelFixture.collide(hay, head.gameObject, Vector3.forward);
		EngineHost.RunFrames(30);
		Assert.False(hay);
		Assert.Equal(new[] { "hay" }, destroyed);
	}
}
