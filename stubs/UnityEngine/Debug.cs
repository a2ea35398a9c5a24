// Stand-in for UnityEngine.Debug (engine not available): logs to standard error with their level and to the log callback.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity also has Log overloads that take a context object, and a LogFormat family; this stub
	/// has neither.
	/// </summary>
	public sealed class Debug
	{
		static bool s_inCallback;

		Debug()
		{
		}

		public static void Log(object message)
		{
			write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			write(LogType.Error, message);
		}

		public static void LogException(Exception exception)
		{
			if (exception == null) return;
			emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		// Nothing is drawn.
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		static void write(LogType type, object message)
		{
			emit(type, message == null ? "Null" : message.ToString(), "");
		}

		static void emit(LogType type, string text, string stackTrace)
		{
			string level = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : "Error";
			Console.Error.WriteLine("[" + level + "] " + text + (type == LogType.Exception && stackTrace.Length > 0 ? "\n" + stackTrace : ""));
			Application.LogCallback callback = Application.s_logCallback;
			if (callback == null || s_inCallback) return;
			s_inCallback = true;
			try
			{
				callback(text, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[Error] log callback failed: " + e);
			}
			finally
			{
				s_inCallback = false;
			}
		}
	}
}
