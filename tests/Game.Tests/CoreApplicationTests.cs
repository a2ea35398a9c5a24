/*
 * Checks how CoreApplication drives its child components: each component gets its config section
 * from the JSON given to configure, components start from highest to lowest initPriority, ready
 * callbacks run once after every start, and a fatal error halts the sequence. RecordingComponent
 * writes "section:speed" to a static list as it starts, so each test can compare the start order.
 * The last test loads a scene that makes its own CoreApplication and expects only one to remain,
 * with one level-change callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.core.events;
using Xunit;

public class CoreApplicationTests : GameTest
{
	public class RecordingComponent : CoreComponentBehaviour
	{
		/// <summary>
		/// Static, so entries survive from one test to the next; the constructor clears the list
		/// before each test.
		/// </summary>
		public static List<string> started = new List<string>();
		public int speed;
		public bool failOnStart;

		public override IEnumerator OnComponentStart()
		{
			started.Add(getConfigSectionName() + ":" + speed);
			// Raises the fatal error before yielding, so CoreApplication sees it before it moves
			// on to the next component.
			if (failOnStart) CoreApplication.instance.fireOnFatalErrorEvent("broken", "detail", this);
			yield return null;
		}
	}

	CoreApplication app;

	RecordingComponent addComponent(string section, int priority)
	{
		GameObject go = new GameObject(section);
		// Parented under the app object so that CoreApplication finds the component as one of its
		// children.
		go.transform.parent = app.transform;
		RecordingComponent c = go.AddComponent<RecordingComponent>();
		c.configSectionName = section;
		c.initPriority = priority;
		return c;
	}

	public CoreApplicationTests()
	{
		RecordingComponent.started.Clear();
		app = new GameObject("CoreApplication").AddComponent<CoreApplication>();
	}

	[Fact]
	public void ConfigSectionsAreAppliedAndComponentsStartInPriorityOrder()
	{
		addComponent("low", 1);
		addComponent("high", 5);
		// "high" gives speed as the string "7", so the test also checks that a quoted number is
		// read into the int field.
		app.configure("{\"low\": {\"speed\": 2}, \"high\": {\"speed\": \"7\"}}");

		EngineHost.RunFrames(5);

		// Priority 5 starts before priority 1, even though "low" was added first.
		Assert.Equal(new[] { "high:7", "low:2" }, RecordingComponent.started);
	}

	[Fact]
	public void ReadyCallbacksFireOnceAfterTheStart()
	{
		addComponent("only", 0);
		int ready = 0;
		app.registerOnReady(delegate { ready++; });

		EngineHost.RunFrames(10);

		Assert.Equal(1, ready);
	}

	[Fact]
	public void AFatalErrorStopsTheStart()
	{
		// "first" has the higher priority, so it starts first, fails, and "second" never starts;
		// with no configure call its speed stays 0, which gives "first:0".
		addComponent("first", 2).failOnStart = true;
		addComponent("second", 1);
		string reason = null;
		int ready = 0;
		app.registerOnFatalError(delegate (CoreFrameworkErrorEvent e) { reason = e.errorReason; });
		app.registerOnReady(delegate { ready++; });

		EngineHost.RunFrames(10);

		Assert.Equal("broken", reason);
		Assert.Equal(new[] { "first:0" }, RecordingComponent.started);
		Assert.Equal(0, ready);
	}

	[Fact]
	public void ALevelLoadRaisesTheLevelChange()
	{
		EngineHost.RegisterScene("next", delegate { new GameObject("CoreApplication").AddComponent<CoreApplication>(); });
		int changes = 0;
		app.registerLevelChange(delegate { changes++; });
		EngineHost.RunFrames(3);

		app.loadLevel("next");
		EngineHost.RunFrames(3);

		Assert.Equal("next", Application.loadedLevelName);
		Assert.Equal(1, changes);
		// The CoreApplication created by the "next" scene must not survive next to the existing
		// one.
		Assert.Single(Object.FindObjectsOfType(typeof(CoreApplication)));
	}
}
