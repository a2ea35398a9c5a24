// Stand-in for pumpkin.swf.AssetBaseInfo (UI library not available): what a swf export would describe.
namespace pumpkin.swf
{
	public class AssetBaseInfo
	{
		public SwfAssetContext assetContext;
		public int cid;
		public string className;
		public int type;
	}
}
