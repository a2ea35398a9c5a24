using System;
using UnityEngine;

/// Builds what a game level holds (its scene and prefabs are art that is not here): the app as the
/// menu leaves it, the level's placed objects, the prefabs the code loads; and sends the trigger
/// and collision messages the physics engine would send.
public static class LevelFixture
{
	/// Registers the host's art and prefabs, starts the app and loads the level levelId through
	/// CoreApplication.loadLevel, as the map does; returns once the HUD is ready.
	public static void load(string levelId = "guzzleville_2")
	{
		load(levelId, null);
	}

	/// load, with the level's own placed objects (named civilians, objectives, ...) added to its
	/// scene by extras after buildLevel.
	public static void load(string levelId, Action extras)
	{
		Scenes.register();
		registerPrefabs();
		GameObject app = new GameObject("CoreApplication");
		app.AddComponent<CoreApplication>();
		foreach (Type t in new[] { typeof(GameConfigComponent), typeof(LoadingScreenComponent), typeof(NameDatabase) })
		{
			GameObject c = new GameObject(t.Name);
			c.transform.parent = app.transform;
			c.AddComponent(t);
		}
		GameObject ui = new GameObject("UI");
		UnityEngine.Object.DontDestroyOnLoad(ui);
		ui.AddComponent<MovieClipOverlayCameraBehaviour>();
		ui.AddComponent<GameSoundManager>();
		ui.AddComponent<CongaUIController>();
		ui.AddComponent<GamePerformanceMonitorBehaviour>();
		for (int i = 0; i < 10 && GameConfigComponent.instance == null; i++) EngineHost.RunFrame();

		MapLevelInfoVO info = MapService.instance.findLevelById(levelId);
		EngineHost.RegisterScene(info.unityLevelName, () => { buildLevel(); if (extras != null) extras(); });
		CoreApplication.instance.loadLevel(info.unityLevelName, info);
		for (int i = 0; i < 10 && (HUD.instance == null || HUD.instance.m_LevelStats == null); i++) EngineHost.RunFrame();
	}

	/// The objects of a level scene (the scene's own copy of the app hands over to the running one).
	public static void buildLevel()
	{
		new GameObject("CoreApplication").AddComponent<CoreApplication>();
		GameObject bounds = new GameObject(GameConstants.OBJECT_LEVEL_BOUNDS_NAME);
		BoxCollider box = bounds.AddComponent<BoxCollider>();
		box.size = new Vector3(40, 1, 40);
		box.isTrigger = true;
		bounds.layer = 2;

		GameObject level = new GameObject("Level");
		level.AddComponent<GameDirector>();
		level.AddComponent<LevelDataBehaviour>();
		level.AddComponent<VeryBasicLevelBuilderBehaviour>();
		level.AddComponent<PauseManager>();
		level.AddComponent<MissionManagerBehaviour>();
		level.AddComponent<PerkManagerBehaviour>();
		level.AddComponent<ComboManagerBehaviour>();
		level.AddComponent<SwipeController>().samplePoints = new System.Collections.Generic.List<Vector2>();
		level.AddComponent<HUD>();
		new GameObject("LevelIntro").AddComponent<LevelIntroBehaviour>();
		new GameObject("LevelInstanceObjects");

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 20, 0);
		cam.AddComponent<Camera>().orthographicSize = 7.5f;
		cam.AddComponent<CameraFollowBehaivour>();

		GameObject snake = new GameObject("Snake");
		ZombieFollow follow = snake.AddComponent<ZombieFollow>();
		follow.segments = new System.Collections.Generic.List<Transform>();
		follow.zombieGOs = new System.Collections.Generic.List<ZombieDroneBehaviour>();
		follow.dronePrefabs = new System.Collections.Generic.List<string>();
		follow.segmentSpacing = 0.6f;
		SnakeController sc = snake.AddComponent<SnakeController>();
		sc.swipeController = SwipeController.instance;
		sc.moveSpeed = 3;

		confirmPopup("XAnim");
		confirmPopup("IGConfirmPlus");
	}

	static void confirmPopup(string name)
	{
		GameObject go = new GameObject(name);
		GameObject clip = new GameObject("mc");
		clip.transform.parent = go.transform;
		clip.AddComponent<MeshRenderer>();
		clip.AddComponent<StaticMovieClipBehaviour>();
		go.AddComponent<IGPlayerConfirmFollow>();
	}

	/// Runs frames until the level intro has made the head of the conga line and handed control
	/// to the player; returns the head.
	public static ZombieDroneBehaviour play(int maxFrames = 900)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			SnakeController s = SnakeController.instance;
			if (s.currentHead && s.gameStarted && s.enabled) break;
			EngineHost.RunFrame();
		}
		return SnakeController.instance.currentHead;
	}

	/// The line moving up with followers behind the head (the physics engine would move the head).
	public static ZombieDroneBehaviour moving(ZombieDroneBehaviour head, int followers)
	{
		EngineHost.SetAxis("Vertical", 1);
		EngineHost.RunFrame();
		EngineHost.SetAxis("Vertical", 0);
		for (int i = 0; i < followers; i++) ZombieFollow.instance.OnPickupCivilian("Bob", "civi_1");
		SnakeController.instance.forceColliderQueue();
		// No extra lives from the loadout: the first fatal hit ends the run.
		SnakeController.instance.zombieLives = 0;
		// The physics engine would move the head; the line spreads out behind it.
		for (int i = 0; i < 30; i++)
		{
			head.transform.position += new Vector3(0, 0, 0.25f);
			EngineHost.RunFrame();
		}
		return head;
	}

	/// A civilian from the pool (prefabs/civi_N) standing at pos.
	public static CivilianNPC civilian(Vector3 pos, int n = 1)
	{
		GameObject o = PrefabPoolBehaivour.instance.instancePrefab("prefabs/civi_" + n);
		o.name = "civi_" + n;
		o.transform.position = pos;
		return o.GetComponent<CivilianNPC>();
	}

	/// The physics engine's OnTriggerEnter on target, for other's collider entering it.
	public static void trigger(GameObject target, GameObject other)
	{
		target.SendMessage("OnTriggerEnter", other.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
	}

	/// The physics engine's OnCollisionEnter on target, hitting other with the contact normal.
	public static void collide(GameObject target, GameObject other, Vector3 normal)
	{
		target.SendMessage("OnCollisionEnter", new Collision(other, new ContactPoint(normal)), SendMessageOptions.DontRequireReceiver);
	}

	/// A new object with a collider (a sphere, a trigger if asked) and the given tag.
	public static GameObject placed(string name, string tag, Vector3 pos, bool isTrigger = false)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.position = pos;
		go.AddComponent<SphereCollider>().isTrigger = isTrigger;
		go.AddComponent<Rigidbody>().isKinematic = true;
		return go;
	}

	// ---- prefabs ----

	public static void registerPrefabs()
	{
		EngineHost.RegisterPrefab(GameConstants.ZOMBIE_TEMPLATE_PREFAB, () => zombie(true));
		foreach (string p in new[] { ZombieFollow.ZOMBIE_DRONE_1, ZombieFollow.ZOMBIE_DRONE_2, ZombieFollow.ZOMBIE_DRONE_3, ZombieFollow.ZOMBIE_DRONE_4 })
			EngineHost.RegisterPrefab(p, () => zombie(false));
		EngineHost.RegisterPrefab(ZombieFollow.ZOMBIE_CHICKEN_1, () => { GameObject z = zombie(false); z.GetComponent<ZombieDroneBehaviour>().isChicken = true; return z; });
		for (int i = 1; i <= GameConstants.TOTAL_CIVILIAN_PREFABS; i++)
		{
			int n = i;
			EngineHost.RegisterPrefab("prefabs/civi_" + n, () => civilianPrefab("civi_" + n, n % 2 == 0 ? CivilianNPC.NpcType.Female : CivilianNPC.NpcType.Male));
		}
		EngineHost.RegisterPrefab("prefabs/chicken_normal", () => civilianPrefab("chicken_normal", CivilianNPC.NpcType.Chicken));
		EngineHost.RegisterPrefab(GameConstants.PICKUP_TEMPLATE, pickupPrefab);
		EngineHost.RegisterPrefab("prefabs/military/Mine", mine);
		EngineHost.RegisterPrefab("prefabs/military/Mine_shadow", () => new GameObject("shadow"));
		EngineHost.RegisterPrefab(GameConstants.MISSION_EXIT_PORTAL, portalPrefab);
		EngineHost.RegisterPrefab("Prefabs/OffScreenIndicator", offScreenIndicator);
		// The plane that flies over as the military drop their mines.
		EngineHost.RegisterPrefab("prefabs/military/PlaneAnim", () => new GameObject("plane"));
		foreach (string p in new[] { GameConstants.FX_SMOKE_POP_PREFAB, "Prefabs/bloodDirectionalSplat", "Prefabs/bigExplosion", "prefabs/military/explosion",
			GameConstants.FX_BLOOD_STAIN_PREFABS[0], GameConstants.FX_BLOOD_STAIN_PREFABS[1], GameConstants.FX_BLOOD_STAIN_PREFABS[2] })
			EngineHost.RegisterPrefab(p, fxPrefab);
		foreach (string p in new[] { GibExplodeBehaviour.HUMAN, GibExplodeBehaviour.ZOMBIE, GibExplodeBehaviour.CHICKEN, GibExplodeBehaviour.SHRAPNEL, GibExplodeBehaviour.WOOD, GibExplodeBehaviour.BOX })
			EngineHost.RegisterPrefab(p, gibPrefab);
	}

	static GameObject gfxChild(GameObject parent, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	static GameObject zombie(bool skinned)
	{
		GameObject z = new GameObject("ZombieDrone");
		z.tag = "zombieDrone";
		z.AddComponent<Rigidbody>();
		z.AddComponent<SphereCollider>().radius = 0.3f;
		gfxChild(z, "gfx").AddComponent<ZombieRenderableComponent>();
		if (skinned) gfxChild(z, "gfx_head").AddComponent<ZombieRenderableComponent>();
		gfxChild(z, "Shadow").AddComponent<MeshRenderer>();
		z.AddComponent<ZombieDroneBehaviour>().hasDetachableHead = skinned;
		return z;
	}

	static GameObject civilianPrefab(string civId, CivilianNPC.NpcType type)
	{
		GameObject c = new GameObject(civId);
		c.tag = "civilian";
		c.AddComponent<Rigidbody>();
		c.AddComponent<SphereCollider>().radius = 0.3f;
		gfxChild(c, "gfx").AddComponent<ZombieRenderableComponent>();
		CivilianNPC civ = c.AddComponent<CivilianNPC>();
		civ.civId = civId;
		civ.npcType = type;
		return c;
	}

	static GameObject pickupPrefab()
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

	static GameObject portalPrefab()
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

	static GameObject fxPrefab()
	{
		GameObject fx = new GameObject("fx");
		GameObject mc = gfxChild(fx, "mc");
		mc.AddComponent<MeshRenderer>();
		mc.AddComponent<MovieClipBehaviour>();
		fx.AddComponent<ExplosionBehaivour>();
		return fx;
	}

	static GameObject gibPrefab()
	{
		GameObject g = new GameObject("gib");
		g.AddComponent<Rigidbody>();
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
			GameObject c = new GameObject(child);
			c.transform.parent = m.transform;
			c.AddComponent<MeshRenderer>();
			c.AddComponent<SpriteSheetMovieClipBehaviour>();
		}
		m.transform.FindChild("gfx").gameObject.AddComponent<TopDownSortBehaivour>();
		m.AddComponent<MineBehaivour>();
		return m;
	}
}
