// Stand-in for UnityEngine.Input (engine not available): keys, mouse, touches and axes as the host sets them through EngineHost, seen frame by frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		// The one-frame taps the host asked for (PressKey).
		static readonly HashSet<KeyCode> s_taps = new HashSet<KeyCode>();
		// What the current frame sees, and what the previous frame saw (for Down/Up).
		static readonly HashSet<KeyCode> s_frameHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_lastFrameHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_frameTaps = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static Vector3 s_mousePosition;
		static Touch[] s_touches = new Touch[0];

		// Unity's default virtual buttons that the game asks for.
		static readonly Dictionary<string, KeyCode[]> s_buttons = new Dictionary<string, KeyCode[]>
		{
			{ "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
			{ "Jump", new[] { KeyCode.Space } },
		};

		public static Vector3 mousePosition { get { return s_mousePosition; } }

		// The stand-in is a desktop: it has no orientation sensor.
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }

		public static int touchCount { get { return s_touches.Length; } }

		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }

		public static bool GetKey(KeyCode key)
		{
			return s_frameHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			// A tap is a fresh press even if the previous frame had one too.
			return s_frameTaps.Contains(key) || (s_frameHeld.Contains(key) && !s_lastFrameHeld.Contains(key));
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(mouseKey(button));
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(mouseKey(button));
		}

		public static bool GetButtonDown(string buttonName)
		{
			KeyCode[] keys;
			if (buttonName == null || !s_buttons.TryGetValue(buttonName, out keys)) throw new ArgumentException("Input Button " + buttonName + " is not setup.");
			foreach (KeyCode k in keys)
			{
				if (GetKeyDown(k)) return true;
			}
			return false;
		}

		// The value the host set for the axis; else, as the engine's default axes, the arrow keys and
		// W/A/S/D held this frame for "Horizontal" and "Vertical" (0 for other axes).
		public static float GetAxis(string axisName)
		{
			float v;
			if (axisName != null && s_axes.TryGetValue(axisName, out v)) return v;
			if (axisName == "Horizontal") return keyAxis(KeyCode.RightArrow, KeyCode.D) - keyAxis(KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical") return keyAxis(KeyCode.UpArrow, KeyCode.W) - keyAxis(KeyCode.DownArrow, KeyCode.S);
			return 0f;
		}

		static float keyAxis(KeyCode arrow, KeyCode letter)
		{
			return GetKey(arrow) || GetKey(letter) ? 1f : 0f;
		}

		internal static KeyCode mouseKey(int button)
		{
			return (KeyCode)((int)KeyCode.Mouse0 + button);
		}

		// ---- host side (EngineHost.Input.cs) ----

		internal static void hostPressKey(KeyCode key)
		{
			s_taps.Add(key);
		}

		internal static void hostSetMousePosition(Vector3 position)
		{
			s_mousePosition = position;
		}

		internal static void hostSetTouches(Touch[] touches)
		{
			s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		internal static void hostSetAxis(string axisName, float value)
		{
			s_axes[axisName] = value;
		}

		// ---- frame hooks (EngineHost.RunFrame) ----

		// The frame sees the taps asked for since the last frame.
		internal static void internalBeginFrame()
		{
			s_frameHeld.Clear();
			s_frameHeld.UnionWith(s_taps);
			s_frameTaps.Clear();
			s_frameTaps.UnionWith(s_taps);
			s_taps.Clear();
		}

		internal static void internalEndFrame()
		{
			s_lastFrameHeld.Clear();
			s_lastFrameHeld.UnionWith(s_frameHeld);
		}

		internal static void internalReset()
		{
			s_taps.Clear();
			s_frameHeld.Clear();
			s_lastFrameHeld.Clear();
			s_frameTaps.Clear();
			s_axes.Clear();
			s_mousePosition = Vector3.zero;
			s_touches = new Touch[0];
			Screen.internalReset();
		}
	}
}
