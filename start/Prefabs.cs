// The host's part of the two app-component prefabs, which hold only the project's own components:
// Resources.Load returns what each builder makes (GameConfigComponent instantiates both).
using UnityEngine;

public static class Prefabs
{
	public static void register()
	{
		EngineHost.RegisterPrefab("prefabs/appComponents/Console", console);
		EngineHost.RegisterPrefab("prefabs/appComponents/SteamManager", steamManager);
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
}
