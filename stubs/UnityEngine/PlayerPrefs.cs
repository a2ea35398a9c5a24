// Stand-in for UnityEngine.PlayerPrefs (engine not available): typed key/values kept in PlayerPrefs.json in persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		// The file's shape: one section per value type, so a key's type survives a reload.
		sealed class Store
		{
			public SortedDictionary<string, int> ints { get; set; } = new SortedDictionary<string, int>(StringComparer.Ordinal);
			public SortedDictionary<string, float> floats { get; set; } = new SortedDictionary<string, float>(StringComparer.Ordinal);
			public SortedDictionary<string, string> strings { get; set; } = new SortedDictionary<string, string>(StringComparer.Ordinal);
		}

		static Store s_store;
		static string s_loadedFrom;

		PlayerPrefs()
		{
		}

		/// <summary>
		/// The values live in a JSON file under persistentDataPath, unlike Unity, which keeps
		/// PlayerPrefs in a platform store such as the Windows registry or a plist on macOS.
		/// </summary>
		internal static string filePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store store
		{
			get
			{
				if (s_store == null || s_loadedFrom != Application.persistentDataPath) reload();
				return s_store;
			}
		}

		// Reads the file of the current persistentDataPath (nothing when there is none).
		internal static void reload()
		{
			s_loadedFrom = Application.persistentDataPath;
			s_store = new Store();
			string file = filePath;
			if (!File.Exists(file)) return;
			try
			{
				Store loaded = JsonSerializer.Deserialize<Store>(File.ReadAllText(file));
				if (loaded != null)
				{
					s_store.ints = new SortedDictionary<string, int>(loaded.ints ?? new SortedDictionary<string, int>(), StringComparer.Ordinal);
					s_store.floats = new SortedDictionary<string, float>(loaded.floats ?? new SortedDictionary<string, float>(), StringComparer.Ordinal);
					s_store.strings = new SortedDictionary<string, string>(loaded.strings ?? new SortedDictionary<string, string>(), StringComparer.Ordinal);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("PlayerPrefs: cannot read " + file + ": " + e.Message);
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return store.ints.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			DeleteKey(key);
			store.ints[key] = value;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return store.strings.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			DeleteKey(key);
			store.strings[key] = value ?? "";
		}

		public static void DeleteKey(string key)
		{
			Store s = store;
			s.ints.Remove(key);
			s.floats.Remove(key);
			s.strings.Remove(key);
		}

		public static void Save()
		{
			string file = filePath;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
			}
			catch (Exception e)
			{
				Debug.LogError("PlayerPrefs: cannot write " + file + ": " + e.Message);
			}
		}
	}
}
