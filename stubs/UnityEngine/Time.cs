// Stand-in for UnityEngine.Time (engine not available): frame time that advances a fixed 1/30 s per frame.
namespace UnityEngine
{
	public sealed class Time
	{
		internal const float FrameSeconds = 1f / 30f;

		internal static double s_time;
		internal static double s_timeSinceLevelLoad;
		internal static double s_realtime;
		internal static int s_frameCount;
		internal static float s_timeScale = 1f;
		internal static float s_fixedDeltaTime = FrameSeconds;
		// Inside a fixed step deltaTime answers fixedDeltaTime, as in the engine.
		internal static bool s_inFixedStep;

		Time()
		{
		}

		public static float deltaTime
		{
			get { return s_inFixedStep ? s_fixedDeltaTime : FrameSeconds * s_timeScale; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set
			{
				if (value < 0f)
				{
					Debug.LogError("Time.timeScale can't be negative");
					return;
				}
				s_timeScale = value;
			}
		}

		public static float time { get { return (float)s_time; } }

		public static float timeSinceLevelLoad { get { return (float)s_timeSinceLevelLoad; } }

		/// <summary>
		/// Unity reads this from the wall clock; here it grows only by 1/30 s per frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_realtime; } }

		public static int frameCount { get { return s_frameCount; } }

		internal static void reset()
		{
			s_time = 0;
			s_timeSinceLevelLoad = 0;
			s_realtime = 0;
			s_frameCount = 0;
			s_timeScale = 1f;
			s_fixedDeltaTime = FrameSeconds;
			s_inFixedStep = false;
		}

		// End of frame.
		internal static void advance()
		{
			double dt = s_timeScale / 30.0;
			s_time += dt;
			s_timeSinceLevelLoad += dt;
			s_realtime += 1.0 / 30.0;
			s_frameCount++;
		}
	}
}
