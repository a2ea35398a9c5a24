// Stand-in for pumpkin.swf.ITextureManager (UI library not available): what holds the swf textures.
namespace pumpkin.swf
{
	public interface ITextureManager
	{
	}
}
