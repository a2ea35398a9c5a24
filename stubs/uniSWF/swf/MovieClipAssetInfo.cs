// Stand-in for pumpkin.swf.MovieClipAssetInfo (UI library not available): a movie clip export's description.
using System.Collections.Generic;

namespace pumpkin.swf
{
	public class MovieClipAssetInfo : AssetBaseInfo
	{
		public List<object> frames = new List<object>();
		public bool shared;
	}
}
