using System;
using System.IO;
using UnityEngine;
using pumpkin.display;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Base of the tests: the engine is reset before each test, with PlayerPrefs and the persistent
/// data folder in a fresh temporary folder.
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(dataPath);
		EngineHost.Reset(dataPath);
	}

	/// The first display object of type T on the stage (or under from) that match accepts.
	protected static T find<T>(Func<T, bool> match, DisplayObject from = null) where T : DisplayObject
	{
		from = from ?? MovieClipOverlayCameraBehaviour.instance.stage;
		if (from is T t && match(t)) return t;
		DisplayObjectContainer c = from as DisplayObjectContainer;
		for (int i = 0; c != null && i < c.numChildren; i++)
		{
			T found = find(match, c.getChildAt(i));
			if (found != null) return found;
		}
		return null;
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
