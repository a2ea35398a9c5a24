using System;
using UnityEngine;

/// Loads a game level as the map does, with the start's level scene and prefabs and the app as the
/// menu leaves it; a test adds what one level's art places. The engine stand-in's physics moves the
/// line and sends the contacts.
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
		GameObject app = new GameObject("CoreApplication");
		app.AddComponent<CoreApplication>();
		app.AddComponent<PlatformAppRatingComponent>();
		foreach (Type t in new[] { typeof(GameConfigComponent), typeof(LoadingScreenComponent), typeof(NameDatabase) })
		{
			GameObject c = new GameObject(t.Name);
			c.transform.parent = app.transform;
			c.AddComponent(t);
		}
		GameObject ui = new GameObject("UI");
		ui.AddComponent<MovieClipOverlayCameraBehaviour>();
		ui.AddComponent<GameSoundManager>();
		ui.AddComponent<CongaUIController>();
		ui.AddComponent<GamePerformanceMonitorBehaviour>();
		for (int i = 0; i < 10 && GameConfigComponent.instance == null; i++) EngineHost.RunFrame();

		MapLevelInfoVO info = MapService.instance.findLevelById(levelId);
		if (extras != null) EngineHost.RegisterScene(info.unityLevelName, () => { Scenes.level(); extras(); });
		CoreApplication.instance.loadLevel(info.unityLevelName, info);
		for (int i = 0; i < 10 && (HUD.instance == null || HUD.instance.m_LevelStats == null); i++) EngineHost.RunFrame();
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

	/// The line moving along axis (up, unless asked) with followers spread out behind the head.
	public static ZombieDroneBehaviour moving(ZombieDroneBehaviour head, int followers, string axis = "Vertical")
	{
		key(axis, 1);
		for (int i = 0; i < followers; i++) ZombieFollow.instance.OnPickupCivilian("Bob", "civi_1");
		// No extra lives from the loadout: the first fatal hit ends the run.
		SnakeController.instance.zombieLives = 0;
		EngineHost.RunFrames(30);
		// their colliders on once they have spread out (on one spot they would stop the head)
		SnakeController.instance.forceColliderQueue();
		return head;
	}

	/// The axis held for one frame, as a key press.
	public static void key(string axis, float v)
	{
		EngineHost.SetAxis(axis, v);
		EngineHost.RunFrame();
		EngineHost.SetAxis(axis, 0);
	}

	/// Turns the line clockwise at the edges of the square within 8 of the middle: laps that stay
	/// clear of the walls and of a tail up to 100 long.
	public static void lap()
	{
		Vector3 v = SnakeController.instance.m_PlayerMoveVec;
		if (!SnakeController.instance.currentHead || Vector3.Dot(SnakeController.instance.currentHead.transform.position, v) < 8) return;
		if (v.z != 0) key("Horizontal", v.z);
		else key("Vertical", -v.x);
	}

	/// The point d ahead of the line's head on its way, where the head runs into what a test places.
	public static Vector3 ahead(float d = 0.8f)
	{
		return SnakeController.instance.currentHead.transform.position + SnakeController.instance.m_PlayerMoveVec * d;
	}

	/// A civilian from the pool (prefabs/civi_N) standing at pos.
	public static CivilianNPC civilian(Vector3 pos, int n = 1)
	{
		GameObject o = PrefabPoolBehaivour.instance.instancePrefab("prefabs/civi_" + n);
		o.name = "civi_" + n;
		o.transform.position = pos;
		return o.GetComponent<CivilianNPC>();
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
}
