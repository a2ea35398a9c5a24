// Stand-in for pumpkin.swf.SwfURI (UI library not available): splits "swf/x.swf:Symbol" into its swf part.
namespace pumpkin.swf
{
	public class SwfURI
	{
		public string swf;

		public SwfURI(string uri)
		{
			int colon = uri == null ? -1 : uri.IndexOf(':');
			swf = colon < 0 ? uri : uri.Substring(0, colon);
		}
	}
}
