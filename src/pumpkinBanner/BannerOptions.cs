using System;

namespace pumpkinBanner
{
	/// <summary>
	/// Serializable so the inspector can edit these fields.
	/// </summary>
	[Serializable]
	public class BannerOptions
	{
		public string publisherId = "YOUR_PUBLISHER_ID";

		public bool isTesting = true;

		public string[] testDeviceIds = new string[0];
	}
}
