using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace pumpkin.core.resources
{
	/// <summary>
	/// Loads resources by path (with its file extension, e.g. "levelData/x.json"): the registered
	/// providers are asked in the order they were registered, then the Resources folder. For
	/// typeof(string) the text is returned, for typeof(byte[]) the bytes.
	/// </summary>
	public class CoreResources
	{
		private static List<ICoreResourceProvider> m_Providers = new List<ICoreResourceProvider>();

		/// <summary>
		/// A provider already registered is not added twice.
		/// </summary>
		public static void registerResourceProvider(ICoreResourceProvider provider)
		{
			if (provider != null && !m_Providers.Contains(provider)) {
				m_Providers.Add(provider);
			}
		}

		public static void unregisterResourceProvider(ICoreResourceProvider provider)
		{
			m_Providers.Remove(provider);
		}

		/// <summary>
		/// Returns what a provider holds at path, or the TextAsset of that file in the Resources
		/// folder, or null.
		/// </summary>
		public static object Load(string path)
		{
			return Load(path, null);
		}

		/// <summary>
		/// Returns null when nothing is found or the found object cannot be given as type.
		/// </summary>
		public static object Load(string path, Type type)
		{
			if (String.IsNullOrEmpty(path)) return null;

			for (int i = 0; i < m_Providers.Count; i++) {
				ICoreResourceProvider provider = m_Providers[i];
				if (provider.hasResource(path, type)) {
					object res = convert(provider.loadResource(path, type), type);
					if (res != null) return res;
				}
			}

			// text and data files are TextAssets; without a type the TextAsset itself is returned
			string resourcePath = stripExtension(path);
			if (type == null || type == typeof(string) || type == typeof(byte[])) {
				return convert(Resources.Load(resourcePath, typeof(TextAsset)), type);
			}
			return convert(Resources.Load(resourcePath, type), type);
		}

		private static object convert(object res, Type type)
		{
			if (res == null || type == null) return res;
			if (type == typeof(string)) {
				if (res is string) return res;
				if (res is TextAsset) return (res as TextAsset).text;
				if (res is byte[]) return Encoding.UTF8.GetString(res as byte[]);
				return null;
			}
			if (type == typeof(byte[])) {
				if (res is byte[]) return res;
				if (res is string) return Encoding.UTF8.GetBytes(res as string);
				if (res is TextAsset) return (res as TextAsset).bytes;
				return null;
			}
			return type.IsInstanceOfType(res) ? res : null;
		}

		/// <summary>
		/// Resources paths carry no file extension.
		/// </summary>
		private static string stripExtension(string path)
		{
			int dot = path.LastIndexOf('.');
			int slash = path.LastIndexOf('/');
			if (dot > slash + 1) {
				return path.Substring(0, dot);
			}
			return path;
		}
	}
}
