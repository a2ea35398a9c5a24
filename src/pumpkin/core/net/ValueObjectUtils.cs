using UnityEngine;

using pumpkin.core.serialization.json;

namespace pumpkin.core.net
{
	/// <summary>
	/// Keeps value objects in PlayerPrefs as JSON strings.
	/// </summary>
	public class ValueObjectUtils
	{
		/// <summary>
		/// Returns defaultValue when the key is missing or empty, the JSON does not parse, or the
		/// object fails validate(); otherwise a new T filled from the stored JSON.
		/// </summary>
		public static T getPlayerPrefs<T>(string key, T defaultValue) where T : ValueObject
		{
			string json = PlayerPrefs.GetString(key, null);
			if (string.IsNullOrEmpty(json)) {
				return defaultValue;
			}
			return ValueObject.fromJson<T>(json, defaultValue);
		}

		public static void setPlayerPrefs(string key, ValueObject vo)
		{
			PlayerPrefs.SetString(key, JSON.encode(vo));
		}
	}
}
