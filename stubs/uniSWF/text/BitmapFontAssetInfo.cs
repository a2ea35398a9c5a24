// Stand-in for pumpkin.text.BitmapFontAssetInfo (UI library not available): a bitmap font exported from a swf.
using System.Collections.Generic;
using pumpkin.swf;

namespace pumpkin.text
{
	public class BitmapFontAssetInfo : AssetBaseInfo
	{
		public Dictionary<char, BitmapCharInfo> characters = new Dictionary<char, BitmapCharInfo>();
		public bool shared;
		public float spaceWidth;
	}
}
