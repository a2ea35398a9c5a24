// Stand-in for pumpkin.swf.BuiltinResourceLoader (UI library not available): takes swf bytes; nothing is parsed, the swf is recorded as loaded.
namespace pumpkin.swf
{
	public class BuiltinResourceLoader : ISwfResourceLoader
	{
		public void loadSWF(string uri, byte[] bytes)
		{
			MovieClipPlayer.recordLoaded(uri);
		}
	}
}
