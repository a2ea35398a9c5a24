// Stand-in for pumpkin.logging.LogEvent (UI library not available): a logged line, dispatched by the Logger.
using pumpkin.events;

namespace pumpkin.logging
{
	public class LogEvent : CEvent
	{
		public const string LOGEVENT = "LOGEVENT";

		public string logStr;

		public LogEvent(string logStr) : base(LOGEVENT)
		{
			this.logStr = logStr;
		}
	}
}
