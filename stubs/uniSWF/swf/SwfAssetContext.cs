// Stand-in for pumpkin.swf.SwfAssetContext (UI library not available): a loaded swf; the art is not here, so it exports nothing.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.swf
{
	public class SwfAssetContext
	{
		public AssetBundle assetBundle;
		public Dictionary<int, AssetBaseInfo> exports = new Dictionary<int, AssetBaseInfo>();
		public float globalResolutionScale = 1f;
		public ISwfResourceLoader resourceLoader;
		public string sharedAssets = "";
		public string[] stringTable = new string[0];
		public string swfPrefix;
		public string swfUri;
		public ITextureManager textureManager;
		public float version = 1f;

		internal SwfAssetContext(string swfUri)
		{
			this.swfUri = swfUri;
			swfPrefix = swfUri + ":";
			resourceLoader = MovieClipPlayer.rootResourceLoader;
			textureManager = TextureManager.instance;
		}

		/// <summary>The export with that class name and type, or null.</summary>
		public T getAssetInfoByName<T>(string name) where T : AssetBaseInfo
		{
			foreach (AssetBaseInfo info in exports.Values) {
				if (info.className == name && info is T) return (T)info;
			}
			return null;
		}
	}
}
