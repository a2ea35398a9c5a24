using UnityEngine;

namespace pumpkin.analytics
{
	/// <summary>
	/// Static forwarding point: track passes events to the assigned implementation and drops them
	/// while none is set.
	/// </summary>
	public class Analytics : MonoBehaviour
	{
		public static IAnalyticsImplementation implementation;

		public static void track(string trackId, System.Collections.Generic.Dictionary<string, object> data = null)
		{
			if (implementation != null)
			{
				implementation.track(trackId, data);
			}
		}
	}
}
