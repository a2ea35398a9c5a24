// Stand-in for pumpkin.serialization.json.JSON (UI library not available): hands on to the framework's pumpkin.core.serialization.json.JSON.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace pumpkin.serialization.json
{
	public static class JSON
	{
		const string FRAMEWORK_JSON = "pumpkin.core.serialization.json.JSON, Game";

		public static object decode(string json, bool b)
		{
			return call("decode", new[] { typeof(string), typeof(bool) }, new object[] { json, b });
		}

		public static string encode(object obj)
		{
			return (string)call("encode", new[] { typeof(object) }, new object[] { obj });
		}

		/// <summary>
		/// Parses nothing itself: finds the framework class in the Game assembly by reflection, and
		/// throws if that class is not loaded.
		/// </summary>
		static object call(string name, Type[] types, object[] args)
		{
			Type type = Type.GetType(FRAMEWORK_JSON);
			if (type == null) throw new InvalidOperationException("JSON: " + FRAMEWORK_JSON + " is not loaded");
			MethodInfo method = type.GetMethod(name, BindingFlags.Public | BindingFlags.Static, null, types, null);
			if (method == null) throw new MissingMethodException(type.FullName, name);
			try {
				return method.Invoke(null, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
