// Stand-in for pumpkin.text.BitmapTextField (UI library not available): a text field set in a bitmap font; nothing is drawn.
using pumpkin.display;

namespace pumpkin.text
{
	public class BitmapTextField : TextField
	{
		public enum PixelSnapping
		{
			Never
		}

		public static bool enableMissingCharacterWarning;
		public static bool enableWarnings;

		readonly DisplayObjectContainer m_TextContainer = new DisplayObjectContainer();

		public BitmapTextField()
		{
		}

		public BitmapFontAssetInfo bitmapFontAssetInfo { get; set; }

		public PixelSnapping pixelSnapping { get; set; }

		/// <summary>The container the glyphs would be placed in (empty, as none are drawn).</summary>
		public DisplayObjectContainer getTextContainer()
		{
			return m_TextContainer;
		}
	}
}
