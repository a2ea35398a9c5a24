// Stand-in for pumpkin.events.MouseEvent (UI library not available): pointer event types; they bubble unless told otherwise.
namespace pumpkin.events
{
	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_ENTER = "mouseEnter";
		public const string MOUSE_LEAVE = "mouseLeave";
		public const string MOUSE_MOVE = "mouseMove";
		public const string MOUSE_UP = "mouseUp";

		public MouseEvent(string type) : base(type, true, false)
		{
		}

		public MouseEvent(string type, bool bubbles, bool cancelable) : base(type, bubbles, cancelable)
		{
		}
	}
}
