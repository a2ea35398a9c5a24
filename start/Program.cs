// The start: does the host's part of the engine (registers the scenes' builders, loads the first scene,
// runs frames) and reads a player's commands from standard input, printing what the screen would show.
using System;
using System.Text;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.register();
		EngineHost.LoadScene(GameConstants.LEVEL_MENU);
		EngineHost.RunFrames(1);
		Console.WriteLine("commands: frames N, show, click PATH, event PATH TYPE, key NAME, gui LABEL, type TEXT, quit");
		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "quit") { Application.Quit(); break; }
			if (line.Length > 0) Console.WriteLine(run(line));
		}
		Application.Quit();
		return 0;
	}

	/// Runs one command of the player and returns what it prints.
	public static string run(string line)
	{
		string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
		switch (words[0])
		{
		case "frames":
			EngineHost.RunFrames(int.Parse(arg));
			return "frame " + Time.frameCount;
		case "show":
			return show();
		case "click":
		case "event":
			DisplayObject target = find(words.Length > 1 ? words[1] : "");
			if (target == null) return "no display object at " + arg;
			// a tap does not reach an object that takes no mouse events
			if (words[0] == "click" && !target.mouseEnabled) return "not mouse enabled: " + arg;
			target.dispatchEvent(words[0] == "click" ? new MouseEvent(MouseEvent.CLICK) : new CEvent(words.Length > 2 ? words[2] : ""));
			EngineHost.RunFrames(1);
			return "ok";
		case "key":
			EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
			EngineHost.RunFrames(1);
			return "ok";
		case "gui":
			EngineHost.PressGuiButton(arg);
			EngineHost.RunFrames(1);
			return "ok";
		case "type":
			// "type PATH TEXT" fills the text field at PATH of a clip (as its art holds it); "type TEXT" the IMGUI text field.
			int slash = words.Length > 2 ? words[1].LastIndexOf('/') : -1;
			MovieClip clip = slash > 0 ? find(words[1].Substring(0, slash)) as MovieClip : null;
			if (clip != null) clip.getChildByName<TextField>(words[1].Substring(slash + 1)).text = words[2];
			else EngineHost.TypeText(arg);
			EngineHost.RunFrames(1);
			return "ok";
		}
		return "unknown command: " + words[0];
	}

	/// The display object at PATH: child names (or #index, for one without a name or not the first of its name) from the stage, joined by '/'.
	public static DisplayObject find(string path)
	{
		DisplayObject current = stage;
		foreach (string name in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
		{
			DisplayObjectContainer container = current as DisplayObjectContainer;
			if (container == null) return null;
			current = null;
			for (int i = 0; i < container.numChildren && current == null; i++)
				if (label(container.getChildAt(i), i) == name || "#" + i == name) current = container.getChildAt(i);
			if (current == null) return null;
		}
		return current;
	}

	static Stage stage { get { return MovieClipOverlayCameraBehaviour.instance == null ? null : MovieClipOverlayCameraBehaviour.instance.stage; } }

	/// The stage as an indented tree of visible display objects, then the IMGUI lines of the last frame.
	public static string show()
	{
		StringBuilder sb = new StringBuilder();
		if (stage != null) print(stage, 0, 0, sb);
		if (SnakeController.instance) printLevel(sb);
		foreach (string gui in EngineHost.guiLines) sb.AppendLine("gui " + gui);
		return sb.ToString().TrimEnd();
	}

	/// The level's objects a player would see: each solid or trigger object within its bounds (tag, or
	/// name when it has none) at its x, z, and the clips shown in the level (the speech bubbles) with their text.
	static void printLevel(StringBuilder sb)
	{
		Bounds bounds = VeryBasicLevelBuilderBehaviour.instance.m_BoundsRestriction;
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Collider)))
		{
			Collider c = (Collider)o;
			GameObject go = c.gameObject;
			// not the bounds, nor a part of a body (the head's trigger)
			if (!c.enabled || go.layer == 2 || (c.attachedRigidbody && c.attachedRigidbody.gameObject != go) || !bounds.Contains(go.transform.position)) continue;
			string name = go == SnakeController.instance.currentHead?.gameObject ? "head" : go.tag != "Untagged" ? go.tag : go.name;
			sb.Append("level ").Append(name).Append(" (").Append(Mathf.RoundToInt(go.transform.position.x)).Append(", ").Append(Mathf.RoundToInt(go.transform.position.z)).AppendLine(")");
		}
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(MovieClipBehaviour)))
		{
			Stage clipStage = ((MovieClipBehaviour)o).stage;
			StringBuilder clipText = new StringBuilder();
			if (clipStage != null) print(clipStage, 0, 1, clipText);
			if (clipText.ToString().Contains('"')) sb.Append(clipText);
		}
	}

	/// A child's name in a path: its name, or #index when it has none.
	static string label(DisplayObject obj, int index)
	{
		return string.IsNullOrEmpty(obj.name) ? "#" + index : obj.name;
	}

	static void print(DisplayObject obj, int index, int depth, StringBuilder sb)
	{
		if (!obj.visible) return;
		sb.Append(' ', depth * 2).Append(label(obj, index)).Append(" (").Append(obj.GetType().Name).Append(')');
		TextField txt = obj as TextField;
		if (txt != null && !string.IsNullOrEmpty(txt.text)) sb.Append(" \"").Append(txt.text).Append('"');
		sb.AppendLine();
		DisplayObjectContainer container = obj as DisplayObjectContainer;
		if (container == null) return;
		for (int i = 0; i < container.numChildren; i++) print(container.getChildAt(i), i, depth + 1, sb);
	}
}
