/*
 * Registers the scenes, loads the menu, runs ten frames and checks that the core application
 * exists and the menu is the loaded level.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartBuildsTheMenuAndRunsFrames()
	{
		Scenes.register();
		EngineHost.LoadScene(GameConstants.LEVEL_MENU);

		// A frames command answers with the frame reached.
		Assert.Equal("frame 10", Program.run("frames 10"));
		Assert.NotNull(CoreApplication.instance);
		Assert.Equal(GameConstants.LEVEL_MENU, Application.loadedLevelName);
	}
}
