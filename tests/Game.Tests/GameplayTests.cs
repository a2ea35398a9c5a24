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

	/// Runs frames, the line lapping, while the head runs into the civilian put in its way and the
	/// kill is counted.
	static void eat(int frames = 20)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.RunFrame();
			LevelFixture.lap();
		}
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

		// Once the head has spent the speed it had up, the line runs straight.
		EngineHost.RunFrames(10);
		ZombieFollow.instance.OnPickupCivilian("Bob", "civi_1");
		ZombieFollow.instance.OnPickupCivilian("Sue", "civi_2");
		Vector3 start = head.transform.position;
		EngineHost.RunFrames(20);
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
		startLevel();
		LevelFixture.key("Horizontal", 1);
		int kills = 0;
		snake.eventDispatcher.addEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, delegate { kills++; });
		DisplayObjectContainer feedback = HUD.instance.screenMc.getChildByName<MovieClip>("feedback_confirm_container");
		List<string> messages = new List<string>();

		for (int i = 0; i < 9; i++)
		{
			Assert.Empty(GameDirector.instance.pickups);
			CivilianNPC civ = civilian(LevelFixture.ahead(1.2f), 1 + i % 3);
			// The last one always drops pickups, the others never.
			civ.destroyPickupChance = i == 8 ? 0 : 100;
			civ.m_CurrPanicPickupCount = 0;
			eat();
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
		// It runs at its panic speed, less what its body's drag takes in the physics step.
		EngineHost.RunFrame();
		Assert.Equal(near.panicSpeed, near.rigidbody.velocity.magnitude * (1 + Time.fixedDeltaTime * near.rigidbody.drag), 3);
		Assert.NotEqual(CivilianNPC.STATE_PANIC, far.npcState);
		Assert.Contains(far.npcName, new[] { "Bob Smith", "Gary Hull" });
		Assert.Contains(near.npcName, new[] { "Jane Doe", "Sue Ellen" });
	}

	/// The line moving right (along the top, clear of the walls) with followers spread out behind
	/// the head, their colliders on.
	ZombieDroneBehaviour movingLine(int followers)
	{
		return LevelFixture.moving(startLevel(), followers, "Horizontal");
	}


	[Fact]
	public void HittingAWallOrItsOwnLineHeadOnEndsTheRunAndBreaksTheLine()
	{
		ZombieDroneBehaviour head = movingLine(4);
		List<ZombieDroneBehaviour> line = ZombieFollow.instance.zombieGOs;
		float z = head.transform.position.z;

		// A glancing hit on a wall just beside the way (it pushes the head aside) is ignored.
		LevelFixture.placed("wall", "Obstacle", LevelFixture.ahead(1.5f) + Vector3.back * 0.7f);
		EngineHost.RunFrames(20);
		Assert.True(head.transform.position.z > z);
		Assert.False(snake.isGameOver);

		// So is running into the zombies right behind the head in a tight turn: up and back left,
		// into line[0] (nearer than their two radii) ...
		LevelFixture.key("Vertical", 1);
		LevelFixture.key("Horizontal", -1);
		float nearest = float.MaxValue;
		for (int i = 0; i < 10; i++)
		{
			EngineHost.RunFrame();
			nearest = Mathf.Min(nearest, (line[0].transform.position - head.transform.position).magnitude);
		}
		Assert.InRange(nearest, 0f, 0.5f);
		Assert.False(snake.isGameOver);

		// ... then down, onto line[2], ignored too, and on into line[3], head-on.
		LevelFixture.key("Vertical", -1);
		for (int i = 0; i < 10 && !snake.isGameOver; i++) EngineHost.RunFrame();
		Assert.True(snake.isGameOver);
		Assert.False(snake.playerInputEnabled);
		EngineHost.RunFrames(40);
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

		LevelFixture.moving(LevelFixture.play(), 0);
		GameObject wall = LevelFixture.placed("wall", "Obstacle", LevelFixture.ahead());
		snake.setNoDeathForSeconds(1);
		EngineHost.RunFrames(3);
		// The head ran into the wall head-on: its slow motion runs, the run goes on.
		Assert.True(snake.isSelfCollideBulletTime);
		Assert.False(snake.isGameOver);

		// The hit's slow motion stretches the timer's second. Then the head turns off along the
		// wall and runs into it again.
		EngineHost.RunFrames(150);
		LevelFixture.key("Horizontal", 1);
		EngineHost.RunFrames(10);
		wall.transform.position = LevelFixture.ahead();
		EngineHost.RunFrames(3);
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
		ZombieDroneBehaviour head = movingLine(4);
		ZombieDroneBehaviour follower = ZombieFollow.instance.zombieGOs[3];

		// A mine under the tail of the line, away from the head.
		GameObject m1 = Object.Instantiate((GameObject)Resources.Load("prefabs/military/Mine"));
		m1.transform.position = follower.transform.position;
		EngineHost.RunFrames(4);
		Assert.True(m1.GetComponent<MineBehaivour>().statDisarmed);
		Assert.Equal(1, HUD.instance.m_MinesDissarmed);
		Assert.False(snake.isGameOver);

		// A mine in the head's way.
		GameObject m2 = Object.Instantiate((GameObject)Resources.Load("prefabs/military/Mine"));
		m2.transform.position = LevelFixture.ahead();
		EngineHost.RunFrames(4);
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
		// The head runs through a pickup still flying: it is not eaten.
		PickupBehaviour pickup = dropPickup(LevelFixture.ahead(1.2f));
		EngineHost.RunFrames(5);
		Assert.Empty(HUD.instance.m_PickupsCollected);

		// Landed, it is not eaten by a follower it lies against, only by the head running into it.
		EngineHost.RunFrames(20);
		pickup.transform.position = follower.transform.position - snake.m_PlayerMoveVec * 0.5f;
		EngineHost.RunFrame();
		Assert.Empty(HUD.instance.m_PickupsCollected);
		pickup.transform.position = LevelFixture.ahead();
		EngineHost.RunFrame();
		Assert.Equal(new[] { pickup.itemEntry.name }, HUD.instance.m_PickupsCollected);
		Assert.Equal(1, HUD.instance.m_LevelStats.pickupsCollectedTotal);
		Assert.False(pickup);
		Assert.Empty(GameDirector.instance.pickups);

		// Beside the line's way (it runs right), one in the magnet's reach, one out of it: the near
		// one is pulled in after the head until the head eats it.
		head.gameObject.AddComponent<MagneticPickupBehaviour>();
		PickupBehaviour near = dropPickup(head.transform.position + new Vector3(0, 0, 3));
		PickupBehaviour far = dropPickup(head.transform.position + new Vector3(0, 0, -6));
		for (int i = 0; i < 300 && near; i++) EngineHost.RunFrame();
		Assert.False(near);
		Assert.False(far.GetComponent<MagneticPickupBehaviourTweener>());
	}

	[Fact]
	public void AHayBaleTurnsTheLineAsideUntilEnoughZombiesThenBreaks()
	{
		ZombieDroneBehaviour head = movingLine(0);
		// Hay bales are tagged Destructable (as TankBossBehaviour finds them), not Obstacle: the head
		// does not die on one.
		GameObject hay = LevelFixture.placed("hay", "Destructable", LevelFixture.ahead());
		GameObject gfx = new GameObject("gfx");
		gfx.transform.parent = hay.transform;
		gfx.AddComponent<MeshRenderer>();
		HayBailBehaviour bale = hay.AddComponent<HayBailBehaviour>();
		bale.requireZombies = 5;
		List<string> destroyed = new List<string>();
		snake.eventDispatcher.addEventListener(DestroyObjectEvent.DESTROY_OBJECT_EVENT, e => destroyed.Add(((DestroyObjectEvent)e).destoryedObjectType));

		EngineHost.RunFrames(40);
		Assert.True(hay);
		// With no input for a second, the line (running right) turns aside.
		Assert.Equal(1f, Mathf.Abs(snake.m_PlayerMoveVec.z));

		bale.requireZombies = 0;
		hay.transform.position = LevelFixture.ahead();
		EngineHost.RunFrames(30);
		Assert.False(hay);
		Assert.Equal(new[] { "hay" }, destroyed);
	}
}
