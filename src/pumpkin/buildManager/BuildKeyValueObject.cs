/*
 * Ordered key-value store over a serializable list of pairs, searched linearly by key. Getters
 * return the first match, or the caller's default when no key matches. Setters update the first
 * match in place or append a new pair, so keys stay unique as long as entries are added only
 * through the setters. Ints and bools are stored as strings, with "1"/"0" used for bools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.buildManager
{
	[Serializable]
	public class BuildKeyValueObject
	{
		public List<BuildKeyValuePair> list = new List<BuildKeyValuePair>();

		public bool keyExists(string name)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Key == name)
				{
					return true;
				}
			}
			return false;
		}

		public int getInt(string name)
		{
			return getInt(name, 0);
		}

		public int getInt(string name, int defaultValue)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Key == name)
				{
					int result = defaultValue;
					// A value that does not parse does not end the search; a later duplicate key
					// can still supply the result. For example, "12" gives 12 and "abc" gives the
					// default.
					if (int.TryParse(list[i].Value, out result))
					{
						return result;
					}
				}
			}
			return defaultValue;
		}

		public void setInt(string name, int valueInt)
		{
			setString(name, string.Concat(valueInt));
		}

		public string getString(string name)
		{
			return getString(name, null);
		}

		public string getString(string name, string defaultValue)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Key == name)
				{
					return list[i].Value;
				}
			}
			return defaultValue;
		}

		public bool getBool(string name)
		{
			return getBool(name, false);
		}

		public bool getBool(string name, bool defaultValue)
		{
			string @string = getString(name);
			if (@string == null)
			{
				return defaultValue;
			}
			// Only exactly "1" is true, so "true" or "yes" read as false, while a missing key
			// gives the default.
			return @string != null && @string == "1";
		}

		public string[] getStringArray(string name)
		{
			return getStringArray(name, null);
		}

		public string[] getStringArray(string name, string[] defaultValue)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Key == name)
				{
					// Returns the stored array itself, so changes to it change the entry;
					// getStringList wraps the array in a new list instead.
					return list[i].ArrayValue;
				}
			}
			return defaultValue;
		}

		public List<string> getStringList(string name, List<string> defaultValue)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Key == name)
				{
					return new List<string>(list[i].ArrayValue);
				}
			}
			return defaultValue;
		}

		public void setString(string name, string valueStr)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Key == name)
				{
					list[i].Value = valueStr;
					return;
				}
			}
			list.Add(new BuildKeyValuePair(name, valueStr));
		}

		public void setBool(string name, bool val)
		{
			setString(name, (!val) ? "0" : "1");
		}

		public void setStringArray(string name, string[] valueArr)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Key == name)
				{
					list[i].ArrayValue = valueArr;
					return;
				}
			}
			BuildKeyValuePair buildKeyValuePair = new BuildKeyValuePair();
			buildKeyValuePair.Key = name;
			buildKeyValuePair.ArrayValue = valueArr;
			list.Add(buildKeyValuePair);
		}

		public int Count
		{
			// Counts all pairs, including pairs that hold only an array or an object.
			get
			{
				return list.Count;
			}
		}

		public void RemoveAt(int id)
		{
			list.RemoveAt(id);
		}

		/// <summary>
		/// Appends without checking for an existing key, unlike the setters.
		/// </summary>
		public void Add(BuildKeyValuePair v)
		{
			list.Add(v);
		}
	}
}
