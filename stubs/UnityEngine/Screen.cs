// Stand-in for UnityEngine.Screen (engine not available): a screen 1024x768 by default, resized by SetResolution.
namespace UnityEngine
{
	public class Screen
	{
		internal const int DefaultWidth = 1024;
		internal const int DefaultHeight = 768;

		static int s_width = DefaultWidth;
		static int s_height = DefaultHeight;
		static bool s_fullScreen;
		static readonly int[,] s_sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };

		public static int width { get { return s_width; } }

		public static int height { get { return s_height; } }

		public static bool fullScreen
		{
			get { return s_fullScreen; }
			set { s_fullScreen = value; }
		}

		public static Resolution currentResolution
		{
			get { return resolution(s_width, s_height); }
		}

		// The sizes the stand-in's display offers, smallest first.
		public static Resolution[] resolutions
		{
			get
			{
				Resolution[] list = new Resolution[s_sizes.GetLength(0)];
				for (int i = 0; i < list.Length; i++) list[i] = resolution(s_sizes[i, 0], s_sizes[i, 1]);
				return list;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The size changes at once here; Unity applies a resolution switch only when the
			// current frame ends.
			internalSetSize(width, height);
			s_fullScreen = fullscreen;
		}

		internal static void internalSetSize(int width, int height)
		{
			s_width = width;
			s_height = height;
		}

		internal static void internalReset()
		{
			s_width = DefaultWidth;
			s_height = DefaultHeight;
			s_fullScreen = false;
		}

		static Resolution resolution(int width, int height)
		{
			Resolution r = new Resolution();
			r.width = width;
			r.height = height;
			return r;
		}
	}
}
