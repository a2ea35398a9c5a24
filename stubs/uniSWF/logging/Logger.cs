// Stand-in for pumpkin.logging.Logger (UI library not available): the library's log, an event dispatcher for LogEvents.
using pumpkin.events;

namespace pumpkin.logging
{
	public class Logger : EventDispatcher
	{
		static Logger s_instance;

		public static Logger getInstance()
		{
			if (s_instance == null) s_instance = new Logger();
			return s_instance;
		}
	}
}
