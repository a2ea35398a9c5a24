// Stand-in for pumpkin.display.BlendMode (UI library not available): how a clip is blended; only stored.
namespace pumpkin.display
{
	public enum BlendMode
	{
		NORMAL,
		ADD
	}
}
