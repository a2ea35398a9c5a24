using System.Runtime.CompilerServices;

using pumpkin.core.events;

namespace pumpkin.core.events
{
    public class NetworkStateChange : CoreEvent
    {
		public static string CHANGE 	 = "NETWORK_STATE_CHANGE";
		public static string CONNECTED 	 = "NETWORK_STATE_CONNECTED";
		public static string RECONNECTED = "NETWORK_STATE_RECONNECTED";
		public static string FAIL 		 = "NETWORK_STATE_FAIL";

		public int stateId;
		public bool fatal;
		public string debug;

		public NetworkStateChange(string name):base(name) {
		}

		public NetworkStateChange(string name, int stateId):base(name) {
			this.stateId = stateId;
		}

    }
}
