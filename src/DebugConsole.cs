using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The developer console behind DebugManager: a log of messages, a line to type commands into, and
/// the history of typed commands, which is kept in the player prefs. A typed line is split at
/// spaces; the first word names a command of ConsoleCommands and the callback gets all the words
/// (so args[1] is the first parameter). "help" lists the commands. After a command the console
/// hides unless ConsoleCommands.DontHideConsole is set.
/// It is drawn with IMGUI from DebugOnGUI.OnGUI while DebugManager shows it: a window with the log,
/// the command line with a Submit button (Return submits too) and buttons for the last commands,
/// followed by the options menu ConsoleCommands.consoleOptionsMenuCallbackGUI draws.
/// </summary>
public class DebugConsole
{
	const int MAX_LOG_LINES = 200;
	const int MAX_HISTORY = 20;
	const int HISTORY_BUTTONS = 5;
	const string HISTORY_PREFS_KEY = "DebugConsole_history";
	// Apart from the option windows' ids (0, 2, 6).
	const int WINDOW_ID = 10;

	/// <summary>
	/// Whether the console is showing; DebugManager hides it as soon as this goes false.
	/// </summary>
	public bool displayConsole = false;

	/// <summary>
	/// Also writes every appended line to the Unity log.
	/// </summary>
	public bool logToConsole = false;

	private List<string> m_Log = new List<string>();
	private List<string> m_History = new List<string>();
	private string m_Input = string.Empty;
	private Vector2 m_ScrollPos = Vector2.zero;
	private bool m_ReturnHandled = false;
	private bool m_Echoing = false;

	public DebugConsole()
	{
	}

	public bool DisplayConsole
	{
		get
		{
			return this.displayConsole;
		}
		set
		{
			this.displayConsole = value;
		}
	}

	/// <summary>
	/// Adds a line to the log, dropping the oldest past 200 lines, and scrolls to it. While the line
	/// is echoed to the Unity log, a copy coming back through a log callback is not added again.
	/// </summary>
	public void LogAppend(string s)
	{
		if (this.m_Echoing)
		{
			return;
		}
		if (s == null)
		{
			s = "null";
		}
		this.m_Log.Add(s);
		while (this.m_Log.Count > MAX_LOG_LINES)
		{
			this.m_Log.RemoveAt(0);
		}
		this.m_ScrollPos.y = float.MaxValue;

		if (this.logToConsole)
		{
			this.m_Echoing = true;
			try
			{
				Debug.Log(s);
			}
			finally
			{
				this.m_Echoing = false;
			}
		}
	}

	/// <summary>
	/// Reads the typed commands saved by earlier sessions, oldest first.
	/// </summary>
	public void loadHistory()
	{
		this.m_History.Clear();
		string saved = PlayerPrefs.GetString(HISTORY_PREFS_KEY);
		if (string.IsNullOrEmpty(saved))
		{
			return;
		}
		string[] lines = saved.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Length > 0)
			{
				this.m_History.Add(lines[i]);
			}
		}
	}

	private void addHistory(string line)
	{
		// A repeated command moves to the end instead of being kept twice.
		this.m_History.Remove(line);
		this.m_History.Add(line);
		while (this.m_History.Count > MAX_HISTORY)
		{
			this.m_History.RemoveAt(0);
		}
		PlayerPrefs.SetString(HISTORY_PREFS_KEY, string.Join("\n", this.m_History.ToArray()));
	}

	/// <summary>
	/// Runs one typed line; the line and what it answers go to the log.
	/// </summary>
	private void runCommand(string line)
	{
		line = (line != null) ? line.Trim() : string.Empty;
		if (line.Length == 0)
		{
			return;
		}
		addHistory(line);
		LogAppend("> " + line);

		string[] args = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		string commandText = args[0];

		if (string.Equals(commandText, "help", StringComparison.OrdinalIgnoreCase))
		{
			for (int i = 0; i < ConsoleCommands.Commands.Count; i++)
			{
				ConsoleCommands.ConsoleCommand listed = ConsoleCommands.Commands[i];
				LogAppend(listed.CommandText + (string.IsNullOrEmpty(listed.HelpText) ? string.Empty : "  " + listed.HelpText));
			}
			return;
		}

		ConsoleCommands.ConsoleCommand command = null;
		for (int i = 0; i < ConsoleCommands.Commands.Count; i++)
		{
			if (string.Equals(ConsoleCommands.Commands[i].CommandText, commandText, StringComparison.OrdinalIgnoreCase))
			{
				command = ConsoleCommands.Commands[i];
				break;
			}
		}
		if (command == null)
		{
			LogAppend("Unknown command: " + commandText);
			return;
		}

		// A command that fails (such as a missing parameter) is reported, not passed on.
		try
		{
			command.Callback(args);
		}
		catch (Exception e)
		{
			LogAppend(commandText + " failed: " + e.Message);
		}

		if (!ConsoleCommands.DontHideConsole)
		{
			this.DisplayConsole = false;
		}
	}

	/// <summary>
	/// Draws the console at the given corner or edge of the screen; nothing while it is hidden.
	/// </summary>
	public void OnGUI(DebugManager.TriggerLocation position)
	{
		if (!this.displayConsole)
		{
			return;
		}

		// The options menu may leave a scale and tint behind from the last pass.
		GUI.matrix = Matrix4x4.Scale(Vector3.one);
		GUI.color = Color.white;

		Rect rect = getWindowRect(position);
		GUI.Window(WINDOW_ID, rect, drawWindow, "Console");

		if (ConsoleCommands.consoleOptionsMenuCallbackGUI != null)
		{
			ConsoleCommands.consoleOptionsMenuCallbackGUI(this, rect.height);
		}
	}

	private Rect getWindowRect(DebugManager.TriggerLocation position)
	{
		float w = Screen.width * 0.6f;
		float h = Screen.height * 0.4f;
		switch (position)
		{
			case DebugManager.TriggerLocation.TopLeft:
				return new Rect(0, 0, w, h);
			case DebugManager.TriggerLocation.TopRight:
				return new Rect(Screen.width - w, 0, w, h);
			case DebugManager.TriggerLocation.BottomRight:
				return new Rect(Screen.width - w, Screen.height - h, w, h);
			case DebugManager.TriggerLocation.Top:
				return new Rect(0, 0, Screen.width, h);
			case DebugManager.TriggerLocation.Bottom:
				return new Rect(0, Screen.height - h, Screen.width, h);
			default:
				return new Rect(0, Screen.height - h, w, h);
		}
	}

	private void drawWindow(int windowId)
	{
		this.m_ScrollPos = GUILayout.BeginScrollView(this.m_ScrollPos);
		for (int i = 0; i < this.m_Log.Count; i++)
		{
			GUILayout.Label(this.m_Log[i]);
		}
		GUILayout.EndScrollView();

		GUILayout.BeginHorizontal();
		this.m_Input = GUILayout.TextField(this.m_Input);
		bool submit = GUILayout.Button("Submit", GUILayout.Width(80));
		GUILayout.EndHorizontal();

		// The latest commands, newest first; one tap puts it back on the command line.
		if (this.m_History.Count > 0)
		{
			GUILayout.BeginHorizontal();
			for (int i = this.m_History.Count - 1; i >= 0 && i >= this.m_History.Count - HISTORY_BUTTONS; i--)
			{
				if (GUILayout.Button(this.m_History[i]))
				{
					this.m_Input = this.m_History[i];
				}
			}
			GUILayout.EndHorizontal();
		}

		// OnGUI can run several times in a frame, so Return submits once per press.
		bool returnDown = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
		if (returnDown && !this.m_ReturnHandled)
		{
			this.m_ReturnHandled = true;
			submit = true;
		}
		else if (!returnDown)
		{
			this.m_ReturnHandled = false;
		}

		if (submit)
		{
			string line = this.m_Input;
			this.m_Input = string.Empty;
			runCommand(line);
		}
	}
}
