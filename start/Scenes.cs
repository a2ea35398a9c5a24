// The host's part of the scenes whose content is the project's own: each builder adds the project's
// components that the engine scene held. Level art and placed objects are not here.
using UnityEngine;

public static class Scenes
{
	public static void register()
	{
		EngineHost.RegisterScene(GameConstants.LEVEL_MENU, menu);
	}

	/// The title menu scene: the app object with its core components.
	public static void menu()
	{
		GameObject app = new GameObject("CoreApplication");
		app.AddComponent<CoreApplication>();
	}
}
