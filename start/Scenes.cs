// The host's part of the scenes whose content is the project's own: each builder adds the project's
// components that the engine scene held. Level art and the objects one level places are not here.
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Scenes
{
	public static void register()
	{
		EngineHost.RegisterScene(GameConstants.LEVEL_MENU, menu);
		EngineHost.RegisterScene(GameConstants.CREDITS_LEVEL, credits);
		EngineHost.RegisterScene(GameConstants.LEVEL_GAMBLE, routlette);
		// every level scene the map names
		foreach (Match m in Regex.Matches(File.ReadAllText(Path.Combine(EngineHost.resourcesPath, "levelData/local_Towns_all.json")), "\"unityLevelName\":\\s*\"([^\"]+)\""))
			EngineHost.RegisterScene(m.Groups[1].Value, level);
		EngineHost.RegisterScene("guzzleville_1_tut_1", tutorial);
		// art the screens find by class: the perk slot templates, the sound controls
		pumpkin.display.MovieClip.artChildren["loadout_container"] = new string[] { "StoreItemIcon" };
		pumpkin.display.MovieClip.artChildren["SoundOptionsRow"] = new string[] { "SoundControlsContainer" };
		pumpkin.display.MovieClip.artChildren["slots_container"] = new string[] { "PerkSlotIcon" };
		// and by index: the credits zombie's walk clip holds its angle clip second
		pumpkin.display.MovieClip.artChildren["zombie1_mapWalk"] = new string[] { "body", "angle" };
		// the town's gamble building, which opens the roulette (MapTile: children named "gamble...")
		pumpkin.display.MovieClip.artChildren["Town_guzzleville"] = new string[] { "gamble1" };
		// timelines the code counts on: the wheel loops to frame 80 then plays on to its landing
		// frames; the credits path plays past frame 25 (the reveal) on to its end
		pumpkin.display.MovieClip.artFrames["main"] = 100;
		pumpkin.display.MovieClip.artFrames["path_mc"] = 150;
		// the one-button message box: its OK closes it and runs onCloseEvent (MenuScreen reads confirmed there)
		pumpkin.display.DisplayObjectContainer.artLacks.Add("MessageBox1/inner/cancel_btn");
		Prefabs.register();
	}

	/// The title menu scene: the overlay camera, the app object with its core components (a copy
	/// removes itself when the app already lives), sound, performance, input and the menu UI.
	public static void menu()
	{
		overlayCamera().AddComponent<UniSWFGesturesBehaviour>();
		GameObject app = new GameObject("CoreApplication");
		app.AddComponent<CoreApplication>();
		app.AddComponent<BuildInfoBehaviour>();
		app.AddComponent<CongaCoreAppConfigurator>();
		app.AddComponent<BetaUserCheckVersion>();
		app.AddComponent<PlatformAppRatingComponent>();
		child<ManifestDownloaderComponent>(app, 100).configSectionName = ManifestDownloaderComponent.SECTION_NAME;
		child<AnalyticsComponent>(app, 90).configSectionName = AnalyticsComponent.SECTION_NAME;
		child<LoadingScreenComponent>(app, 80);
		child<CongaLocalizaionComponent>(app, 70);
		child<GameConfigComponent>(app, 60);
		child<NameDatabase>(app, 50);
		new GameObject("GameSoundManager").AddComponent<GameSoundManager>();
		new GameObject("GamePerformanceMonitor").AddComponent<GamePerformanceMonitorBehaviour>();
		new GameObject("PumpkinInputManager").AddComponent<PumpkinInputManager>();
		GameObject ui = new GameObject("UI");
		ui.AddComponent<CongaUIController>();
		ui.AddComponent<CongaRootMenu>();
		new GameObject("BannerManager").AddComponent<BannerManager>();
	}

	/// The credits scene: the credits screen over its map tiles and zombies.
	public static void credits()
	{
		levelCommon();
		new GameObject("CreditsScreen").AddComponent<CreditsScreen>();
	}

	/// The roulette scene: the wheel screen and the level objects it finds by name.
	public static void routlette()
	{
		levelCommon();
		foreach (string name in new string[] { "Ball", "Brass", RoutletteScreen.TITLE_MAIN, RoutletteScreen.TITLE_WIN, RoutletteScreen.TITLE_LOSE })
			new GameObject(name);
		GameObject screen = new GameObject("RoutletteScreen");
		screen.AddComponent<MovieClipBehaviour>();
		screen.AddComponent<RoutletteScreen>();
	}

	/// A game level: what every level scene holds besides its art. The bounds, walled (the head dies
	/// on a wall), the level object with its director, builder, managers and HUD, the intro, the
	/// camera, the snake and the confirm pop-ups.
	public static void level()
	{
		levelCommon();
		GameObject bounds = new GameObject(GameConstants.OBJECT_LEVEL_BOUNDS_NAME);
		BoxCollider box = bounds.AddComponent<BoxCollider>();
		box.size = new Vector3(40, 1, 40);
		box.isTrigger = true;
		bounds.layer = 2;
		for (int side = 0; side < 4; side++)
		{
			GameObject wall = new GameObject("Wall");
			wall.tag = "Obstacle";
			wall.transform.position = side < 2 ? new Vector3(side == 0 ? -21 : 21, 0, 0) : new Vector3(0, 0, side == 2 ? -21 : 21);
			wall.AddComponent<BoxCollider>().size = side < 2 ? new Vector3(2, 1, 44) : new Vector3(44, 1, 2);
		}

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
		new GameObject("GamePerformanceMonitor").AddComponent<GamePerformanceMonitorBehaviour>();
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
		sc.moveSpeed = GameConstants.PLAYERSPEED_NORMAL;

		confirmPopup("XAnim");
		confirmPopup("IGConfirmPlus");
	}

	/// The tutorial level, with the places its steps send the line to.
	public static void tutorial()
	{
		level();
		string[] places = { "TutStartPos1", "TutPickupPos1", "SwipeBackPos1", "TutCivSpawn1" };
		Vector3[] at = { new Vector3(0, 0, -2), new Vector3(3, 0, -2), new Vector3(0, 0, 3), new Vector3(-3, 0, 0) };
		for (int i = 0; i < places.Length; i++) new GameObject(places[i]).transform.position = at[i];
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

	/// What a scene loaded after the menu holds besides its screen: the overlay camera, its copy of
	/// the app (which hands over to the running one, so the scene hears OnAppReady), sound and the UI controller.
	static void levelCommon()
	{
		overlayCamera();
		new GameObject("CoreApplication").AddComponent<CoreApplication>();
		new GameObject("GameSoundManager").AddComponent<GameSoundManager>();
		new GameObject("UI").AddComponent<CongaUIController>();
	}

	static GameObject overlayCamera()
	{
		GameObject cam = new GameObject("OverlayCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<MovieClipOverlayCameraBehaviour>();
		return cam;
	}

	static T child<T>(GameObject app, int initPriority) where T : CoreComponentBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = app.transform;
		T c = go.AddComponent<T>();
		c.initPriority = initPriority;
		return c;
	}
}
