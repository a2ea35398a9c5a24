// The host's part of the prefabs: the two app-component prefabs, which hold only the project's own
// components (GameConfigComponent instantiates both), and those the levels load (their art is blank).
// Resources.Load returns what each builder makes.
using UnityEngine;

public static class Prefabs
{
	public static void register()
	{
		EngineHost.RegisterPrefab("prefabs/appComponents/Console", console);
		EngineHost.RegisterPrefab("prefabs/appComponents/SteamManager", steamManager);
		EngineHost.RegisterPrefab(GameConstants.ZOMBIE_TEMPLATE_PREFAB, () => zombie(true));
		foreach (string p in new[] { ZombieFollow.ZOMBIE_DRONE_1, ZombieFollow.ZOMBIE_DRONE_2, ZombieFollow.ZOMBIE_DRONE_3, ZombieFollow.ZOMBIE_DRONE_4, GameConstants.TUT_START_CIV_DRONE_PREFAB })
			EngineHost.RegisterPrefab(p, () => zombie(false));
		EngineHost.RegisterPrefab(ZombieFollow.ZOMBIE_CHICKEN_1, () => { GameObject z = zombie(false); z.GetComponent<ZombieDroneBehaviour>().isChicken = true; return z; });
		for (int i = 1; i <= GameConstants.TOTAL_CIVILIAN_PREFABS; i++)
		{
			int n = i;
			EngineHost.RegisterPrefab("prefabs/civi_" + n, () => civilian("civi_" + n, n % 2 == 0 ? CivilianNPC.NpcType.Female : CivilianNPC.NpcType.Male));
		}
		EngineHost.RegisterPrefab("prefabs/chicken_normal", () => civilian("chicken_normal", CivilianNPC.NpcType.Chicken));
		EngineHost.RegisterPrefab(GameConstants.PICKUP_TEMPLATE, pickup);
		EngineHost.RegisterPrefab(GameConstants.TUT_PICKUP1, pickup);
		EngineHost.RegisterPrefab(GameConstants.TUT_SWIPEBACK1, swipeBack);
		EngineHost.RegisterPrefab("prefabs/military/Mine", mine);
		EngineHost.RegisterPrefab("prefabs/military/Mine_shadow", () => new GameObject("shadow"));
		EngineHost.RegisterPrefab(GameConstants.MISSION_EXIT_PORTAL, portal);
		EngineHost.RegisterPrefab("Prefabs/OffScreenIndicator", offScreenIndicator);
		// The plane that flies over as the military drop their mines.
		EngineHost.RegisterPrefab("prefabs/military/PlaneAnim", () => new GameObject("plane"));
		foreach (string p in new[] { GameConstants.FX_SMOKE_POP_PREFAB, "Prefabs/bloodDirectionalSplat", "Prefabs/bigExplosion", "prefabs/military/explosion",
			GameConstants.FX_BLOOD_STAIN_PREFABS[0], GameConstants.FX_BLOOD_STAIN_PREFABS[1], GameConstants.FX_BLOOD_STAIN_PREFABS[2] })
			EngineHost.RegisterPrefab(p, fx);
		foreach (string p in new[] { GibExplodeBehaviour.HUMAN, GibExplodeBehaviour.ZOMBIE, GibExplodeBehaviour.CHICKEN, GibExplodeBehaviour.SHRAPNEL, GibExplodeBehaviour.WOOD, GibExplodeBehaviour.BOX })
			EngineHost.RegisterPrefab(p, gib);
	}

	/// The developer console: DebugManager (found by DebugManager.instance) keeping the console and
	/// hearing the log, the commands DevConsoleCommands registers, and ConsoleDevUI's option windows.
	public static GameObject console()
	{
		GameObject go = new GameObject("Console");
		DebugManager debugManager = go.AddComponent<DebugManager>();
		debugManager.registgerUnityLogCallback = true;
		debugManager.touchTriggerLocation = DebugManager.TriggerLocation.TopLeft;
		go.AddComponent<DevConsoleCommands>();
		go.AddComponent<ConsoleDevUI>();
		return go;
	}

	/// Steam's startup component, and AchievementManager (AchievementManager.instance, read by the
	/// HUD and the drones), which reports through Steam and lives as long as it.
	public static GameObject steamManager()
	{
		GameObject go = new GameObject("SteamManager");
		go.AddComponent<SteamManager>();
		go.AddComponent<AchievementManager>();
		return go;
	}

	static GameObject gfxChild(GameObject parent, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	/// A drone of the line (the template, skinned, has a head to lose). Its drag holds the head at
	/// the snake's moveSpeed / 15 units a second (5 at the normal speed).
	static GameObject zombie(bool skinned)
	{
		GameObject z = new GameObject("ZombieDrone");
		z.tag = "zombieDrone";
		z.AddComponent<Rigidbody>().drag = 15;
		z.AddComponent<SphereCollider>().radius = 0.25f;
		gfxChild(z, "gfx").AddComponent<ZombieRenderableComponent>();
		if (skinned) gfxChild(z, "gfx_head").AddComponent<ZombieRenderableComponent>();
		gfxChild(z, "Shadow").AddComponent<MeshRenderer>();
		z.AddComponent<ZombieDroneBehaviour>().hasDetachableHead = skinned;
		return z;
	}

	static GameObject civilian(string civId, CivilianNPC.NpcType type)
	{
		GameObject c = new GameObject(civId);
		c.tag = "civilian";
		c.AddComponent<Rigidbody>().drag = 10;
		c.AddComponent<SphereCollider>().radius = 0.3f;
		gfxChild(c, "gfx").AddComponent<ZombieRenderableComponent>();
		CivilianNPC civ = c.AddComponent<CivilianNPC>();
		civ.civId = civId;
		civ.npcType = type;
		return c;
	}

	static GameObject pickup()
	{
		GameObject p = new GameObject("pickup");
		p.AddComponent<SphereCollider>().isTrigger = true;
		GameObject gfx = gfxChild(p, "gfx");
		gfx.AddComponent<MeshRenderer>();
		gfx.AddComponent<StaticMovieClipBehaviour>();
		// the pickup art sorts itself on screen
		gfx.AddComponent<TopDownSortBehaivour>();
		p.AddComponent<PickupBehaviour>();
		return p;
	}

	/// The tutorial's turn-back arrows, with the three targets to reach in turn: right, down, left.
	static GameObject swipeBack()
	{
		GameObject s = new GameObject("TutorialSwipeBack");
		s.AddComponent<MovieClipBehaviour>();
		Vector3[] at = { new Vector3(2, 0, 0), new Vector3(2, 0, -2), new Vector3(0, 0, -2) };
		for (int i = 1; i <= 3; i++)
		{
			GameObject t = pickup();
			t.name = "TutMovebackTargetPickupTrigger_" + i;
			t.transform.parent = s.transform;
			t.transform.localPosition = at[i - 1];
		}
		return s;
	}

	static GameObject portal()
	{
		GameObject p = new GameObject("ExitPortal");
		p.tag = "LevelEnd";
		p.AddComponent<SphereCollider>().isTrigger = true;
		p.AddComponent<LevelExitBehaviour>();
		return p;
	}

	static GameObject offScreenIndicator()
	{
		GameObject i = new GameObject("indicator");
		i.AddComponent<MeshRenderer>();
		i.AddComponent<OffScreenIndicator>();
		return i;
	}

	static GameObject fx()
	{
		GameObject fx = new GameObject("fx");
		GameObject mc = gfxChild(fx, "mc");
		mc.AddComponent<MeshRenderer>();
		mc.AddComponent<MovieClipBehaviour>();
		fx.AddComponent<ExplosionBehaivour>();
		return fx;
	}

	static GameObject gib()
	{
		GameObject g = new GameObject("gib");
		g.AddComponent<Rigidbody>().drag = 5;
		g.AddComponent<SphereCollider>().radius = 0.1f;
		GameObject gfx = gfxChild(g, "gfx");
		gfx.AddComponent<MeshRenderer>();
		gfx.AddComponent<StaticMovieClipBehaviour>();
		g.AddComponent<GibBehaivour>();
		return g;
	}

	/// The mine the missions drop (its falling shadow is a plain object): a trigger with its art and blast clips.
	static GameObject mine()
	{
		GameObject m = new GameObject("Mine");
		m.tag = "Mine";
		m.AddComponent<SphereCollider>().isTrigger = true;
		foreach (string child in new[] { "gfx", "explosion" })
		{
			GameObject c = gfxChild(m, child);
			c.AddComponent<MeshRenderer>();
			c.AddComponent<SpriteSheetMovieClipBehaviour>();
		}
		m.transform.FindChild("gfx").gameObject.AddComponent<TopDownSortBehaivour>();
		m.AddComponent<MineBehaivour>();
		return m;
	}
}
