// Stand-in for pumpkin.text.TextFieldAlign (UI library not available): horizontal text alignment.
namespace pumpkin.text
{
	public enum TextFieldAlign
	{
		LEFT
	}
}
