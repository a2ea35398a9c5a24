// Host-side API of the engine stand-in (not Unity's): input (key taps, mouse position, touches, axes) and IMGUI (recorded lines, button presses, typing).
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// A tap: the key is down (GetKeyDown, GetKey) for the next frame, released the frame after.
		public static void PressKey(KeyCode k)
		{
			Input.hostPressKey(k);
		}

		// Pixels from the bottom left of the screen.
		public static void SetMousePosition(Vector3 p)
		{
			Input.hostSetMousePosition(p);
		}

		// The fingers on the screen, until the next call (SetTouches() lifts them all).
		public static void SetTouches(params Touch[] touches)
		{
			Input.hostSetTouches(touches);
		}

		// The value Input.GetAxis(name) answers until set again.
		public static void SetAxis(string name, float v)
		{
			Input.hostSetAxis(name, v);
		}

		// The IMGUI labels, buttons, text fields and window titles of the last frame's OnGUI, e.g.
		// "[window] Level", "[button] Show map", "[textfield] abc", "label: text".
		public static List<string> guiLines
		{
			get { return GUI.s_lastLines; }
		}

		// The GUI.Button / GUILayout.Button with this label returns true once, in the next OnGUI pass.
		public static void PressGuiButton(string label)
		{
			GUI.hostPressButton(label);
		}

		// The next GUILayout.TextField drawn returns this text.
		public static void TypeText(string text)
		{
			GUI.hostTypeText(text);
		}
	}
}
