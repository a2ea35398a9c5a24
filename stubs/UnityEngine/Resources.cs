// Stand-in for UnityEngine.Resources (engine not available): text and data files from the Resources folder, prefabs the host builds, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".json", ".xml", ".bytes", ".data", ".csv", ".html", ".htm", ".yaml", ".yml", ".fnt" };

		// Loaded assets by kind and path (lower case): loading twice gives the same asset, as in the engine.
		internal static Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		Resources()
		{
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// A TextAsset from a text or .bytes file of that path; a ScriptableObject type from path.json;
		// a prefab the host registered; otherwise a blank placeholder of the asked type (a prefab
		// asset for GameObject). Null for a missing TextAsset or ScriptableObject, or for a path
		// that holds none of these.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string kind = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) ? "asset" : type.FullName;
			string key = kind + "|" + path.Replace('\\', '/').ToLowerInvariant();
			Object found;
			if (!s_loaded.TryGetValue(key, out found) || !found)
			{
				found = loadFromDisk(path, type);
				// Unity gives null for a path with no asset, but here a request for Object,
				// GameObject or a Component always gets a GameObject at this step, because
				// loadPrefab falls back to a new empty one.
				if ((object)found == null) found = loadPrefab(path, type);
				if ((object)found == null && kind != "asset") found = placeholder(path, type);
				if ((object)found == null) return null;
				s_loaded[key] = found;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = found as GameObject;
				return (object)go == null ? null : go.GetComponent(type);
			}
			return type.IsInstanceOfType(found) ? found : null;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.toArray(Object.findAll(type, true, false), type);
		}

		static string assetName(string path)
		{
			string p = path.Replace('\\', '/').TrimEnd('/');
			int slash = p.LastIndexOf('/');
			return slash < 0 ? p : p.Substring(slash + 1);
		}

		static Object loadFromDisk(string path, Type type)
		{
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string file = null;
				foreach (string ext in s_textExtensions)
				{
					file = findFile(path + ext);
					if (file != null) break;
				}
				if (file == null && Path.HasExtension(path)) file = findFile(path);
				if (file != null) return new TextAsset(assetName(path), File.ReadAllBytes(file));
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				// Unity builds a ScriptableObject from its own serialized asset; this stub reads a
				// .json file of the same name instead.
				string file = findFile(path + ".json");
				if (file != null) return loadScriptableObject(type, file, assetName(path));
			}
			return null;
		}

		static Object loadPrefab(string path, Type type)
		{
			if (type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
			GameObject prefab = EngineHost.buildPrefab(path);
			if ((object)prefab != null) return prefab;
			EngineHost.s_buildingPrefab++;
			try
			{
				return new GameObject(assetName(path));
			}
			finally
			{
				EngineHost.s_buildingPrefab--;
			}
		}

		static Object placeholder(string path, Type type)
		{
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = assetName(path);
			return o;
		}

		// The file under the Resources folder, matching names without regard to case.
		static string findFile(string relativePath)
		{
			string dir = EngineHost.resourcesPath;
			if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return null;
			string[] parts = relativePath.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				bool last = i == parts.Length - 1;
				string exact = Path.Combine(dir, parts[i]);
				if (last ? File.Exists(exact) : Directory.Exists(exact))
				{
					dir = exact;
					continue;
				}
				string match = null;
				IEnumerable<string> entries = last ? Directory.EnumerateFiles(dir) : Directory.EnumerateDirectories(dir);
				foreach (string entry in entries)
				{
					if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						match = entry;
						break;
					}
				}
				if (match == null) return null;
				dir = match;
			}
			return dir;
		}

		// Fills the public (and [SerializeField]) fields that the JSON object names.
		static Object loadScriptableObject(Type type, string file, string name)
		{
			ScriptableObject so = ScriptableObject.CreateInstance(type);
			so.name = name;
			JsonSerializerOptions options = new JsonSerializerOptions
			{
				IncludeFields = true,
				PropertyNameCaseInsensitive = true,
				AllowTrailingCommas = true,
				ReadCommentHandling = JsonCommentHandling.Skip
			};
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Object)
					{
						Debug.LogError("Resources.Load: " + file + " does not hold a JSON object");
						return so;
					}
					for (Type t = type; t != null && t != typeof(ScriptableObject); t = t.BaseType)
					{
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
							// Fields that refer to other assets stay unset here, whereas Unity
							// restores such references.
							if (f.IsInitOnly || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
							JsonElement value;
							if (!findProperty(doc.RootElement, f.Name, out value)) continue;
							try
							{
								f.SetValue(so, value.Deserialize(f.FieldType, options));
							}
							catch (Exception e)
							{
								Debug.LogError("Resources.Load: " + file + ": field " + f.Name + ": " + e.Message);
							}
						}
					}
				}
			}
			catch (JsonException e)
			{
				Debug.LogError("Resources.Load: " + file + ": " + e.Message);
			}
			return so;
		}

		static bool findProperty(JsonElement obj, string name, out JsonElement value)
		{
			if (obj.TryGetProperty(name, out value)) return true;
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					value = p.Value;
					return true;
				}
			}
			return false;
		}
	}
}
