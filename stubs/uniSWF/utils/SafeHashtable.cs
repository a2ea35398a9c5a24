// Stand-in for pumpkin.utils.SafeHashtable (UI library not available): a Hashtable with typed reads that tolerate missing keys.
using System;
using System.Collections;

namespace pumpkin.utils
{
	public class SafeHashtable : Hashtable
	{
		public SafeHashtable()
		{
		}

		/// <summary>The value as a float; 0 if the key is missing or not a number.</summary>
		public float getFloat(string key)
		{
			object v = this[key];
			if (v == null) return 0f;
			try {
				return Convert.ToSingle(v, System.Globalization.CultureInfo.InvariantCulture);
			} catch (FormatException) {
				return 0f;
			} catch (InvalidCastException) {
				return 0f;
			}
		}

		public bool hasKey(string key)
		{
			return ContainsKey(key);
		}

		public void setFloat(string key, float value)
		{
			this[key] = value;
		}
	}
}
