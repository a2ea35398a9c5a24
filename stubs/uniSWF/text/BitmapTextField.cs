// Stand-in for pumpkin.text.BitmapTextField (UI library not available): a text field set in a bitmap font; nothing is drawn.
using pumpkin.display;
using pumpkin.swf;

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

		BitmapFontAssetInfo m_Font;

		/// <summary>The font set, or else the loaded swfs' font export named by the text format's font class.</summary>
		public BitmapFontAssetInfo bitmapFontAssetInfo
		{
			get
			{
				if (m_Font != null || textFormat == null) return m_Font;
				foreach (SwfAssetContext context in MovieClipPlayer.getGlobalContextCache().Values)
				{
					BitmapFontAssetInfo font = context.getAssetInfoByName<BitmapFontAssetInfo>(textFormat.fontClassName);
					if (font != null) return font;
				}
				return null;
			}
			set { m_Font = value; }
		}

		public PixelSnapping pixelSnapping { get; set; }

		/// <summary>The container the glyphs would be placed in (empty, as none are drawn).</summary>
		public DisplayObjectContainer getTextContainer()
		{
			return m_TextContainer;
		}
	}
}
