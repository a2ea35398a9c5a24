using System.Collections.Generic;

namespace pumpkin.analytics
{
	/// <summary>
	/// Receives the track points that Analytics.track forwards.
	/// </summary>
	public interface IAnalyticsImplementation
	{
		void track(string trackId, Dictionary<string, object> data);
	}
}
