// Stand-in for pumpkin.text.TextFormat (UI library not available): how a text field's text is set.
namespace pumpkin.text
{
	public class TextFormat
	{
		public TextFieldAlign align;
		public bool charClip;
		public string fontClassName;
		// The font size in pixels; text is measured with it.
		internal float size = 12;

		public TextFormat()
		{
		}

		public TextFormat clone()
		{
			return (TextFormat)MemberwiseClone();
		}
	}
}
