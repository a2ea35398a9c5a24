// Stand-in for pumpkin.events.FocusEvent (UI library not available): focus event types of text input.
namespace pumpkin.events
{
	public class FocusEvent : CEvent
	{
		public const string FOCUS_IN = "focusIn";
		public const string FOCUS_OUT = "focusOut";

		public FocusEvent(string type) : base(type)
		{
		}
	}
}
