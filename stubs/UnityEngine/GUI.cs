// Stand-in for UnityEngine.GUI (engine not available): immediate-mode GUI that draws nothing; labels, buttons and text fields of each OnGUI pass are recorded for the host (EngineHost.guiLines), and buttons the host pressed return true.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		static Color s_color = Color.white;
		static Matrix4x4 s_matrix = Matrix4x4.identity;

		// Lines of the pass in progress, and of the last finished pass.
		static List<string> s_lines = new List<string>();
		internal static List<string> s_lastLines = new List<string>();
		// Button labels pressed by the host for the next pass, and those the current pass answers.
		static List<string> s_pendingPresses = new List<string>();
		static List<string> s_activePresses = new List<string>();
		// Text the host typed, for the next text field (null: none).
		static string s_typedText;

		public static Color color
		{
			get { return s_color; }
			set { s_color = value; }
		}

		public static Matrix4x4 matrix
		{
			get { return s_matrix; }
			set { s_matrix = value; }
		}

		public static void Label(Rect position, string text)
		{
			recordLabel(text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			recordLabel(text);
		}

		public static bool Button(Rect position, string text)
		{
			return recordButton(text);
		}

		// Records the window's title and draws its contents once.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			s_lines.Add("[window] " + text);
			if (func != null) func(id);
			return clientRect;
		}

		// Nothing is dragged: windows stay where their code puts them.
		public static void DragWindow(Rect position)
		{
		}

		// ---- recording (shared with GUILayout) ----

		internal static void recordLabel(string text)
		{
			s_lines.Add("label: " + text);
		}

		internal static bool recordButton(string text)
		{
			s_lines.Add("[button] " + text);
			return s_activePresses.Remove(text ?? "");
		}

		internal static string recordTextField(string text)
		{
			if (s_typedText != null)
			{
				text = s_typedText;
				s_typedText = null;
			}
			s_lines.Add("[textfield] " + text);
			return text;
		}

		// ---- host side (EngineHost.Input.cs) ----

		internal static void hostPressButton(string label)
		{
			s_pendingPresses.Add(label ?? "");
		}

		internal static void hostTypeText(string text)
		{
			s_typedText = text ?? "";
		}

		// ---- frame hooks (EngineHost.RunFrame, around the OnGUI calls) ----

		internal static void internalBeginFrame()
		{
			s_lines = new List<string>();
			s_activePresses = s_pendingPresses;
			s_pendingPresses = new List<string>();
		}

		internal static void internalEndFrame()
		{
			s_lastLines = s_lines;
			foreach (string label in s_activePresses)
			{
				Debug.LogWarning("IMGUI: no button '" + label + "' was drawn to press");
			}
			s_activePresses = new List<string>();
		}

		internal static void internalReset()
		{
			s_color = Color.white;
			s_matrix = Matrix4x4.identity;
			s_lines = new List<string>();
			s_lastLines = new List<string>();
			s_pendingPresses = new List<string>();
			s_activePresses = new List<string>();
			s_typedText = null;
			GUIUtility.hotControl = 0;
		}
	}
}
