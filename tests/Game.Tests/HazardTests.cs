using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HazardTests : GameTest
{
	SnakeController snake { get { return SnakeController.instance; } }

	/// The level started, the line moving down the level with followers behind the head, clear of
	/// the walls: it comes up from the start, turns along the top and down.
	ZombieDroneBehaviour movingLine(int followers)
	{
		LevelFixture.load();
		ZombieDroneBehaviour head = LevelFixture.moving(LevelFixture.play(), followers);
		LevelFixture.key("Horizontal", 1);
		for (int i = 0; i < 150 && head.transform.position.x < -4; i++) EngineHost.RunFrame();
		LevelFixture.key("Vertical", -1);
		EngineHost.RunFrames(20);
		return head;
	}

	public override void Dispose()
	{
		pumpkin.display.MovieClip.artFrames.Remove("inner");
		base.Dispose();
	}

	static GameObject child(GameObject parent, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	/// A "gfx" child drawn by a movie clip (MovieClipBehaviour unless T says otherwise).
	static GameObject gfx<T>(GameObject parent, string name = "gfx") where T : Component
	{
		GameObject g = child(parent, name);
		g.AddComponent<MeshRenderer>();
		g.AddComponent<T>();
		return g;
	}

	static GameObject grenade()
	{
		GameObject g = new GameObject("Grenade");
		g.AddComponent<SphereCollider>().isTrigger = true;
		gfx<MovieClipBehaviour>(g).AddComponent<TopDownSortBehaivour>();
		g.AddComponent<GrenadeBehaivour>();
		return g;
	}

	[Fact]
	public void AGrenadeACivilianDropsBlastsTheHeadAndATurretAndFades()
	{
		EngineHost.RegisterPrefab("prefabs/military/Grenade", grenade);
		ZombieDroneBehaviour head = movingLine(2);
		CivilianNPC civ = LevelFixture.civilian(head.transform.position + new Vector3(4, 0, 0));
		EngineHost.RunFrame();
		civ.dropGrenade();

		GrenadeBehaivour g = Object.FindObjectOfType<GrenadeBehaivour>();
		EngineHost.RunFrames(60);
		// It lies in the head's way, and a turret just beyond holds the line there; the turret
		// sleeps through it.
		g.transform.position = LevelFixture.ahead();
		GameObject t = turret(g.transform.position + new Vector3(0, 0, -0.5f));
		t.GetComponent<TurretBehaivour>().startDelay = 10;
		EngineHost.RunFrame();
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(GibBehaivour)));
		Assert.False(snake.isGameOver);

		EngineHost.RunFrames(90 + 35);
		Assert.True(snake.isGameOver);
		Assert.False(g.collider.enabled);
		EngineHost.RunFrames(10);
		Assert.False(t);
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(ExplosionBehaivour)));
		EngineHost.RunFrames(200);
		Assert.False(g);
	}

	static GameObject rocket()
	{
		GameObject r = new GameObject("rocket");
		r.tag = "Projectile";
		r.AddComponent<SphereCollider>().isTrigger = true;
		r.AddComponent<Rigidbody>().isKinematic = true;
		r.AddComponent<ProjectileBehaviour>().damageAmount = 100;
		return r;
	}

	static List<ProjectileBehaviour> projectiles()
	{
		List<ProjectileBehaviour> list = new List<ProjectileBehaviour>();
		foreach (Object o in Object.FindObjectsOfType(typeof(ProjectileBehaviour))) list.Add((ProjectileBehaviour)o);
		return list;
	}

	static GameObject turret(Vector3 pos)
	{
		GameObject t = LevelFixture.placed("turret", "Untagged", pos);
		gfx<MovieClipBehaviour>(t);
		t.AddComponent<PawnBehaviour>();
		// Blasts reach the turret's health through its proxy collider.
		LevelFixture.placed("proxy", "ZombieProxy", pos, true).transform.parent = t.transform;
		t.AddComponent<TurretBehaivour>();
		return t;
	}

	[Fact]
	public void ATurretWakesAimsAtTheLineAndFiresRocketsThatKillTheHead()
	{
		EngineHost.RegisterPrefab("prefabs/projectile_turret_1", rocket);
		ZombieDroneBehaviour head = movingLine(2);
		GameObject t = turret(head.transform.position + new Vector3(5, 0, 0));
		// It sleeps the 2 s start delay (30 steps a second).
		EngineHost.RunFrames(55);
		Assert.Empty(projectiles());
		Assert.Equal("Enemy", t.tag);

		EngineHost.RunFrames(10);
		ProjectileBehaviour p = Assert.Single(projectiles());
		Assert.True(p.isEnemy);
		Assert.Same(t, p.owner);
		Vector3 toTarget = (ZombieFollow.instance.zombieGOs[0].transform.position - t.transform.position).normalized;
		Assert.True(Vector3.Dot(p.dir, toTarget) > 0.99f);

		// It passes its owner and other shots it lies on, and kills the head it is put in the way of.
		p.transform.position = t.transform.position;
		rocket().transform.position = t.transform.position;
		EngineHost.RunFrame();
		Assert.False(snake.isGameOver);
		p.transform.position = LevelFixture.ahead();
		for (int i = 0; i < 5 && !snake.isGameOver; i++) EngineHost.RunFrame();
		Assert.True(snake.isGameOver);
		EngineHost.RunFrame();
		Assert.False(p);
	}

	[Fact]
	public void AShotHitsOnlyZombiesAPlayerShotStopsAtDeploymentsAndAMissGoesAfterItsTime()
	{
		LevelFixture.load();
		// Clear of the level's civilians.
		Vector3 at = new Vector3(-8, 0, 0);
		ProjectileBehaviour shot = rocket().GetComponent<ProjectileBehaviour>();
		shot.transform.position = at;
		GameObject zombie = LevelFixture.placed("z", "zombieDrone", at + new Vector3(0, 0, 3));
		List<float> hits = new List<float>();
		zombie.AddComponent<DamageProbe>().hits = hits;

		// It passes a wall and a player it lies on, and hits the zombie it is moved onto.
		LevelFixture.placed("wall", "Obstacle", at);
		LevelFixture.placed("me", "Player", at);
		EngineHost.RunFrame();
		shot.transform.position = zombie.transform.position;
		EngineHost.RunFrame();
		Assert.Equal(new[] { 100f }, hits);
		Assert.False(shot.enabled);

		ProjectileBehaviour enemy = rocket().GetComponent<ProjectileBehaviour>();
		enemy.isEnemy = true;
		enemy.transform.position = at + new Vector3(0, 0, -3);
		ProjectileBehaviour player = rocket().GetComponent<ProjectileBehaviour>();
		player.transform.position = at + new Vector3(0, 0, -6);
		LevelFixture.placed("tower", "PlayerDeployment", player.transform.position);
		EngineHost.RunFrame();
		Assert.False(player.enabled);
		Assert.Single(hits);

		EngineHost.RunFrames(80);
		Assert.True(enemy.enabled);
		EngineHost.RunFrames(15);
		Assert.False(enemy);
	}

	class DamageProbe : MonoBehaviour
	{
		public List<float> hits;
		public void Damage(DamageInfo d) { hits.Add(d.damageAmount); }
	}

	[Fact]
	public void ASentryFiresARocketWestWhenItsBeamMeetsTheHeadThenScansAgain()
	{
		EngineHost.RegisterPrefab("prefabs/projectile_rocket", rocket);
		ZombieDroneBehaviour head = movingLine(0);
		GameObject s = new GameObject("sentry");
		s.transform.position = LevelFixture.ahead(3) + new Vector3(4, 0, 0);
		GameObject beam = child(s, "beam");
		gfx<MovieClipBehaviour>(s);
		// The head's trigger is on the default layer.
		s.AddComponent<SentryBehaviour>().zombieLayerMask = 1 << 0;
		EngineHost.RunFrames(10);
		Assert.Empty(projectiles());

		// The head turns onto the beam's line, comes into the beam and runs along it.
		EngineHost.RunFrames(5);
		LevelFixture.key("Horizontal", -1);
		EngineHost.RunFrames(2);
		ProjectileBehaviour p = Assert.Single(projectiles());
		Assert.Equal(Vector3.left, p.dir);
		Assert.InRange(beam.transform.localScale.y, -4f, -3f);
		EngineHost.RunFrames(62);
		Assert.Equal(2, projectiles().Count);
	}

	[Fact]
	public void ASoldierNearTheLineTurnsToItAndFiresItsProjectile()
	{
		EngineHost.RegisterPrefab("prefabs/projectile_rocket", rocket);
		EngineHost.RegisterPrefab("prefabs/bullet_pistol", () => { GameObject b = rocket(); b.name = "bullet_pistol"; return b; });
		ZombieDroneBehaviour head = movingLine(1);
		GameObject s = LevelFixture.placed("soldier", "Enemy", head.transform.position + new Vector3(5, 0, 0));
		s.GetComponent<Rigidbody>().isKinematic = false;
		gfx<SoldierRenderableComponent>(s);
		SoldierBehaviour soldier = s.AddComponent<SoldierBehaviour>();
		soldier.enableQueueRayTest = false;
		for (int i = 0; i < 90 && projectiles().Count == 0; i++) EngineHost.RunFrame();
		ProjectileBehaviour p = Assert.Single(projectiles());
		Assert.StartsWith("bullet_pistol", p.name);
		Assert.True(p.isEnemy);
		Assert.Same(s, p.owner);
		Assert.True(Vector3.Dot(p.dir, Vector3.left) > 0.99f);
		Assert.Equal(SoldierBehaviour.STATE_ATTACK_CHECK_TARGET, soldier.npcState);
	}

	static GameObject dropped(string name)
	{
		GameObject g = new GameObject(name);
		g.AddComponent<SphereCollider>();
		gfx<MovieClipBehaviour>(g);
		g.AddComponent<ObjectiveDestructableBehaviour>();
		return g;
	}

	/// The tank rolling between from and to, with a runover strip ahead of each end of it.
	static TankBossBehaviour tank(Vector3 from, Vector3 to)
	{
		GameObject t = LevelFixture.placed("tank", "Enemy", from);
		gfx<MovieClipBehaviour>(t).AddComponent<TopDownSortBehaivour>();
		child(t, "marker0").transform.position = from;
		child(t, "marker1").transform.position = to;
		for (int i = 0; i < 2; i++)
		{
			GameObject r = child(t, "runoverTrigger" + i);
			r.tag = "Trigger";
			r.transform.localPosition = new Vector3(i == 0 ? -2.25f : 2.25f, 0, 0);
			BoxCollider strip = r.AddComponent<BoxCollider>();
			strip.size = new Vector3(1.5f, 1, 0.2f);
			strip.isTrigger = true;
			r.AddComponent<TriggerProxyBehaviour>();
		}
		return t.AddComponent<TankBossBehaviour>();
	}

	[Fact]
	public void TheTankRollsBetweenItsMarkersAndRunningOverTheLineKillsTheHead()
	{
		ZombieDroneBehaviour head = movingLine(3);
		// Its way crosses the line's 6 ahead of the head.
		Vector3 a = LevelFixture.ahead(6) + new Vector3(-2.5f, 0, 0);
		TankBossBehaviour boss = tank(a, a + new Vector3(6, 0, 0));
		boss.speed = 1;
		EngineHost.RunFrames(15);
		Assert.Equal(a.x + 3, boss.transform.position.x, 0);
		EngineHost.RunFrames(15);
		Assert.Equal(a.x + 6, boss.transform.position.x, 0);
		// On the way back only the trigger on that side runs over.
		Assert.False(boss.transform.FindChild("runoverTrigger1").collider.enabled);

		// Coming back it runs over the line crossing its way: the head, which it spares, then the
		// zombie behind it, which kills the head.
		EngineHost.RunFrames(5);
		Assert.False(snake.isGameOver);
		EngineHost.RunFrames(5);
		Assert.True(snake.isGameOver);
	}

	[Fact]
	public void RammingTheTankWithTheHeadWearsItDownUntilItBlowsUpAndDropsTheBoss()
	{
		foreach (string n in new[] { "prefabs/military/NakeBoss_1", "prefabs/military/NakeBoss_1_shadow" })
		{
			string name = n.Substring(n.LastIndexOf('/') + 1);
			EngineHost.RegisterPrefab(n, () => dropped(name));
		}
		ZombieDroneBehaviour head = movingLine(3);
		TankBossBehaviour boss = tank(LevelFixture.ahead(2), LevelFixture.ahead(2) + new Vector3(6, 0, 0));
		boss.totalDamage = 8;

		// Four zombies hit for 4, once a second at most: the head runs into it, steps aside and
		// straight into it again, and slides past it.
		for (int i = 0; i < 30 && boss.damage == 0; i++) EngineHost.RunFrame();
		LevelFixture.key("Horizontal", -1);
		EngineHost.RunFrame();
		LevelFixture.key("Vertical", -1);
		EngineHost.RunFrames(20);
		Assert.Equal(4, boss.damage);
		// Round and into it from below, after the second.
		LevelFixture.key("Horizontal", 1);
		EngineHost.RunFrames(6);
		LevelFixture.key("Vertical", 1);
		for (int i = 0; i < 30 && boss.damage == 4; i++) EngineHost.RunFrame();
		Assert.True(boss.isDestorying);
		Assert.False(boss.collider.enabled);

		// The line laps clear of the walls while the boss drops.
		for (int i = 0; i < 600 && !boss.nakedGuy; i++)
		{
			LevelFixture.lap();
			EngineHost.RunFrame();
		}
		Assert.True(boss.tankDestroyed);
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(GibBehaivour)));
		Assert.Equal("NakeBoss_1(Clone)", boss.nakedGuy.name);
		Assert.Equal("NakeBoss_1_shadow(Clone)", boss.nakedGuy.linkedShadow.name);
		Assert.Equal(boss.transform.position.z, boss.nakedGuy.transform.position.z, 2);
	}

	static ObjectiveDestructableBehaviour destructable(Vector3 pos)
	{
		GameObject o = LevelFixture.placed("depot", "Destructable", pos);
		gfx<MovieClipBehaviour>(o);
		child(o, "civspawn").transform.position = pos + new Vector3(2, 0, -6);
		return o.AddComponent<ObjectiveDestructableBehaviour>();
	}

	[Fact]
	public void ADestructableTakesHeadHitsOnlyWhenItIsTheObjectiveSpawnsCiviliansThenBlowsUp()
	{
		ZombieDroneBehaviour head = movingLine(1);
		// Half in the head's way: a glancing hit, which does not turn the line.
		ObjectiveDestructableBehaviour depot = destructable(LevelFixture.ahead(1) + new Vector3(0.5f, 0, 0));
		depot.civiliansPerAttack = 1;
		EngineHost.RunFrame();
		int civilians = GameDirector.instance.civilians.Count;
		EngineHost.RunFrames(60);
		Assert.Equal(0, depot.attackCount);

		// The zombie behind the head brushes it, then the head runs into it head-on.
		depot.isObjectiveAvailable = true;
		depot.transform.position = ZombieFollow.instance.zombieGOs[0].transform.position + new Vector3(0.6f, 0, 0);
		EngineHost.RunFrame();
		depot.transform.position = LevelFixture.ahead(1);
		EngineHost.RunFrames(90);
		Assert.Equal(1, depot.attackCount);
		Assert.Equal(civilians + 1, GameDirector.instance.civilians.Count);
		// A head-on hit turns the line aside.
		Assert.Equal(1f, Mathf.Abs(snake.m_PlayerMoveVec.x));

		depot.transform.position = LevelFixture.ahead(1);
		EngineHost.RunFrames(55);
		Assert.True(depot.completed);
		Assert.False(depot.collider.enabled);
		EngineHost.RunFrames(60);
		Assert.False(depot);
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(GibBehaivour)));
	}

	/// A till at pos whose trigger reaches the line passing 1 from it.
	static T till<T>(Vector3 pos, SingleSupermarketCheckoutMission mission) where T : CheckoutBehaviour
	{
		GameObject c = LevelFixture.placed("till", "Untagged", pos);
		gfx<StaticMovieClipBehaviour>(c, "indicator");
		child(c, "PickupTarget").transform.position = pos + Vector3.forward;
		GameObject proxy = LevelFixture.placed("trigger", "Trigger", pos, true);
		proxy.GetComponent<SphereCollider>().radius = 1;
		proxy.transform.parent = c.transform;
		proxy.AddComponent<TriggerProxyBehaviour>();
		T t = c.AddComponent<T>();
		t.supermarketMission = mission;
		return t;
	}

	SingleSupermarketCheckoutMission checkoutMission(params string[] queued)
	{
		// The mission's own loop is not run: it holds the queue the tills take from.
		SingleSupermarketCheckoutMission m = new GameObject("mission").AddComponent<SingleSupermarketCheckoutMission>();
		m.enabled = false;
		m.objectiveTotal = queued.Length;
		m.addedPickups.AddRange(queued);
		return m;
	}

	[Fact]
	public void AnActiveCheckoutTakesTheHeadsItemsOneATimeToItsTill()
	{
		ZombieDroneBehaviour head = movingLine(1);
		SingleSupermarketCheckoutMission mission = checkoutMission("can_1", "burger_1");
		CheckoutBehaviour c = till<CheckoutBehaviour>(head.transform.position + Vector3.right, mission);
		EngineHost.RunFrame();
		Assert.Equal(2, mission.addedPickups.Count);

		c.setCheckoutActive(true);
		Assert.True(Object.FindObjectOfType<OffScreenIndicator>().trackObject == c.gameObject);
		// Beside the line's way: the head passes it, then the zombie behind.
		c.transform.position = LevelFixture.ahead(2) + Vector3.right;
		for (int i = 0; i < 20 && mission.addedPickups.Count == 2; i++) EngineHost.RunFrame();
		EngineHost.RunFrames(8);
		Assert.Equal(new[] { "burger_1" }, mission.addedPickups);
		PickupBehaviour item = Object.FindObjectOfType<PickupBehaviour>();
		Assert.Equal("can_1", item.itemEntry.name);
		Assert.False(item.collider.enabled);
		EngineHost.RunFrames(32);
		Assert.Equal(0, mission.pickupsCheckedOut);
		EngineHost.RunFrames(25);
		Assert.Equal(1, mission.pickupsCheckedOut);
		Assert.False(item);
	}

	[Fact]
	public void FatSteveGrowsWithEachItemHeEatsAndBurstsOnTheLast()
	{
		// His art's "inner" clip: 1 idle, 3 eating.
		pumpkin.display.MovieClip.artFrames["inner"] = 3;
		ZombieDroneBehaviour head = movingLine(0);
		SingleSupermarketCheckoutMission mission = checkoutMission("can_1", "burger_1");
		ObjectiveDestructableBehaviour steve = destructable(head.transform.position + new Vector3(3, 0, 0));
		FatSteveCheckoutBehaviour c = till<FatSteveCheckoutBehaviour>(head.transform.position + Vector3.right, mission);
		c.checkoutActive = true;
		c.steveDestrucable = steve;
		c.leftMoveObject = child(c.gameObject, "left");
		c.rightMoveObject = child(c.gameObject, "right");
		EngineHost.RunFrame();
		Assert.Equal(3, steve.inner.currentFrame);
		EngineHost.RunFrames(90);
		Assert.Equal(1.1f, steve.transform.localScale.x, 3);
		Assert.Equal(1, steve.inner.currentFrame);
		Assert.False(steve.completed);

		// Beside the head again, far down the level.
		c.transform.position = head.transform.position + Vector3.right;
		EngineHost.RunFrame();
		EngineHost.RunFrames(90);
		Assert.Equal(1.2f, steve.transform.localScale.x, 3);
		Assert.True(steve.completed);
	}
}
