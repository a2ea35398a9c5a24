// Stand-in for UnityEngine.Application (engine not available): paths, platform, level loading, quit, log callback.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static string s_persistentDataPath;
		internal static int s_loadedLevel = -1;
		internal static string s_loadedLevelName = "";
		// A level asked for by LoadLevel; loaded at the end of the frame.
		internal static string s_pendingLevel;
		// Unity 4 keeps one log handler; registering another replaces it.
		internal static LogCallback s_logCallback;

		Application()
		{
		}

		// The program's folder.
		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		// Set by the host (EngineHost.Reset); by default a folder under the user's local data.
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
					if (string.IsNullOrEmpty(local)) local = Path.GetTempPath();
					s_persistentDataPath = Path.Combine(local, "engine-standin-game");
					Directory.CreateDirectory(s_persistentDataPath);
				}
				return s_persistentDataPath;
			}
		}

		public static bool isEditor { get { return false; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static string unityVersion { get { return "4.6.9f1"; } }

		public static int targetFrameRate { get; set; } = -1;

		public static int loadedLevel { get { return s_loadedLevel; } }

		public static string loadedLevelName { get { return s_loadedLevelName; } }

		// Loads at the end of the frame (see EngineHost.LoadScene).
		public static void LoadLevel(string name)
		{
			s_pendingLevel = name;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		// Sends OnApplicationQuit, saves PlayerPrefs and tells the host to stop.
		public static void Quit()
		{
			if (EngineHost.quitRequested) return;
			EngineHost.quitRequested = true;
			foreach (MonoBehaviour mb in EngineHost.liveBehaviours())
			{
				if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) mb.call(mb.messages.OnApplicationQuit);
			}
			PlayerPrefs.Save();
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_logCallback = handler;
		}
	}
}
