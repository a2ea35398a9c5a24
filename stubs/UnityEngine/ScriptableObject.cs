// Stand-in for UnityEngine.ScriptableObject (engine not available): a data asset class.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// <summary>
		/// Silent here; Unity warns when made with new.
		/// </summary>
		public ScriptableObject()
		{
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("CreateInstance: " + (type == null ? "null" : type.FullName) + " is not a ScriptableObject class");
				return null;
			}
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}
	}
}
