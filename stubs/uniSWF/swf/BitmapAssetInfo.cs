// Stand-in for pumpkin.swf.BitmapAssetInfo (UI library not available): a bitmap export's description.
namespace pumpkin.swf
{
	public class BitmapAssetInfo : AssetBaseInfo
	{
		public string textureUri;
	}
}
