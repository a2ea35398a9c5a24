// Stand-in for pumpkin.events.LayoutGUIEvent (UI library not available): asks a screen to lay out its GUI again.
namespace pumpkin.events
{
	public class LayoutGUIEvent : CEvent
	{
		public const string LAYOUT_GUI = "layoutGUI";

		public LayoutGUIEvent(bool bubbles, bool cancelable) : base(LAYOUT_GUI, bubbles, cancelable)
		{
		}
	}
}
