// Stand-in for pumpkin.swf.ISwfResourceLoader (UI library not available): what loads swf data.
namespace pumpkin.swf
{
	public interface ISwfResourceLoader
	{
	}
}
