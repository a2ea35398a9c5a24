namespace pumpkinBanner
{
	/// <summary>
	/// Which banner implementation PumpkinBanner should use; Auto picks the platform's own.
	/// </summary>
	public enum BannerProvider
	{
		None,
		Auto
	}
}
