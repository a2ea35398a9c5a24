// Stand-in for the UI library's bitmap-font glyph record (UI library not available).
namespace pumpkin.text
{
	public class BitmapCharInfo
	{
		public float charWidth;
	}
}
