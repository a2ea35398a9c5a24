using System;
using System.Collections.Generic;
using pumpkin.core.net;
using pumpkin.core.resources;
using pumpkin.core.serialization.json;

namespace pumpkin.core.utils
{
	/// <summary>
	/// Loads named JSON text through CoreResources and converts it into ValueObject types: one
	/// item, a list, or a dictionary keyed by an attribute. Both item methods behave the same way:
	/// they create a T with Activator, decode the JSON and copy the result into it. Missing or
	/// empty text gives null rather than an empty object. Each call loads and decodes the text
	/// again.
	/// </summary>
	public class ManifestJsonDataCache
	{
		public static T getManifestResourceItem<T>(string resourceName) where T : ValueObject
		{
			string json = (string)CoreResources.Load(resourceName, typeof(string));
			// T needs a public parameterless constructor, because Activator creates the instance
			// before the emptiness check.
			ValueObject valueObject = (ValueObject)Activator.CreateInstance(typeof(T));
			if (string.IsNullOrEmpty(json))
			{
				return (T)null;
			}
			valueObject.copyFrom(JSON.decode(json, true));
			return valueObject as T;
		}

		public static T getManifestResourceItemNoCache<T>(string resourceName) where T : ValueObject
		{
			string json = (string)CoreResources.Load(resourceName, typeof(string));
			ValueObject valueObject = (ValueObject)Activator.CreateInstance(typeof(T));
			if (string.IsNullOrEmpty(json))
			{
				return (T)null;
			}
			valueObject.copyFrom(JSON.decode(json, true));
			return valueObject as T;
		}

		public static List<T> getManifestResourceList<T>(string resourceName) where T : ValueObject
		{
			string source = (string)CoreResources.Load(resourceName, typeof(string));
			// Only null text is logged and returns null; an empty string still goes through
			// decoding.
			if (source == null)
			{
				UnityEngine.Debug.LogError("getManifestResourceList " + resourceName + " == null");
				return null;
			}
			object value = JSON.decode(source, true);
			// convertTargetAttribute builds the typed List<T> from the decoded JSON.
			object result = ValueObject.convertTargetAttribute(value, typeof(List<T>));
			return (List<T>)result;
		}

		public static Dictionary<string, T> getManifestResourceDict<T>(string resourceName, string keyName) where T : ValueObject
		{
			Dictionary<string, T> dictionary = new Dictionary<string, T>();
			var source =
				(string)CoreResources.Load(resourceName, typeof(string));
			List<T> items =
				(List<T>)ValueObject.convertTargetAttribute(JSON.decode(source, true), typeof(List<T>));
			if (items == null)
			{
				return null;
			}
			for (int i = 0; i < items.Count; i++)
			{
				ValueObject valueObject = items[i];
				string key = valueObject.getAttribute(keyName) as string;
				// When keys repeat, the later item replaces the earlier one. The key attribute
				// must be a string, since a null key makes the dictionary throw.
				dictionary[key] = (T)valueObject;
			}
			return dictionary;
		}
	}
}
