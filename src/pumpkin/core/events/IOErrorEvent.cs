using System.Runtime.CompilerServices;

using pumpkin.core.events;

namespace pumpkin.core.events
{
	public class IOErrorEvent : CoreErrorEvent
	{
		public static string IO_ERROR = "IO_ERROR";
		public static string IO_ERROR_RETRY = "IO_ERROR_RETRY";
		
		public int statusCode;
		/// <summary>
		/// Set only on IO_ERROR_RETRY events, where it holds the attempt number starting at 1;
		/// plain IO_ERROR events leave it at 0.
		/// </summary>
		public int retryCount = 0;

		public IOErrorEvent (string name):base(name)
		{
		}
		
		public override string ToString ()
		{
			return string.Format ("[IOErrorEvent] {0}", error);
		}		
		
	}
}
