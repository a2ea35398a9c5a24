// Stand-in for pumpkin.swf.UnityTTFBitmapTextField (UI library not available): a true-type text field; nothing is rendered.
using pumpkin.text;

namespace pumpkin.swf
{
	public class UnityTTFBitmapTextField : TextField
	{
		public static void forceRenderAllTTFTextFields()
		{
		}
	}
}
