// Stand-in for UnityEngine.GUILayout (engine not available): automatic-layout IMGUI that draws nothing; records like GUI, layout groups do nothing.
namespace UnityEngine
{
	public class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUI.recordLabel(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUI.recordButton(text);
		}

		// Returns what the host typed (EngineHost.TypeText), once; else the text it was given.
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return GUI.recordTextField(text);
		}

		// Nobody drags the slider: the value stays, kept within the range.
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
		}

		public static void Space(float pixels)
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		// Nobody scrolls: the position stays.
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption(width);
		}
	}
}
