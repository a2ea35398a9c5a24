using System;
using UnityEngine;

namespace pumpkin.buildManager
{
	/// <summary>
	/// One serialized entry. Each entry is meant to use one of Value, ArrayValue or
	/// ObjectReference.
	/// </summary>
	[Serializable]
	public class BuildKeyValuePair
	{
		public string Key;

		public string Value;

		public string[] ArrayValue;

		public UnityEngine.Object ObjectReference;

		public BuildKeyValuePair()
		{
		}

		public BuildKeyValuePair(string k, string v)
		{
			Key = k;
			Value = v;
		}

		public BuildKeyValuePair(string k, UnityEngine.Object v)
		{
			Key = k;
			ObjectReference = v;
		}
	}
}
