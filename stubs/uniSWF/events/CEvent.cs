// Stand-in for pumpkin.events.CEvent (UI library not available): an event with type, target, current target, bubbling and cancelling.
namespace pumpkin.events
{
	public class CEvent
	{
		public const string ADDED_TO_STAGE = "addedToStage";
		public const string CHANGED = "changed";
		public const string ENTER_FRAME = "enterFrame";
		public const string RESIZE = "resize";

		internal bool bubbles;
		internal bool cancelable;
		internal bool propagationStopped;
		bool m_Cancelled;

		public CEvent(string type) : this(type, false, false)
		{
		}

		public CEvent(string type, bool bubbles, bool cancelable)
		{
			this.type = type;
			this.bubbles = bubbles;
			this.cancelable = cancelable;
		}

		public string type { get; set; }

		/// <summary>The dispatcher the event was dispatched on.</summary>
		public object target { get; set; }

		/// <summary>The dispatcher whose listener is running (the target, then each parent while it bubbles).</summary>
		public object currentTarget { get; set; }

		/// <summary>Marks the event cancelled and stops it bubbling on to further parents.</summary>
		public void cancel()
		{
			m_Cancelled = true;
			propagationStopped = true;
		}

		public bool isCancelled()
		{
			return m_Cancelled;
		}
	}
}
