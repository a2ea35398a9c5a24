// Stand-in for UnityEngine.AssetBundle (engine not available): a set of named assets, built over a dictionary (WWW reads no bundle files).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_assets;

		public AssetBundle(IDictionary<string, Object> assets)
		{
			m_assets = assets == null ? new Dictionary<string, Object>() : new Dictionary<string, Object>(assets);
		}

		public bool Contains(string name)
		{
			return name != null && m_assets.ContainsKey(name);
		}

		// The asset with that name, or null.
		public Object Load(string name)
		{
			Object asset;
			return name != null && m_assets.TryGetValue(name, out asset) ? asset : null;
		}
	}
}
