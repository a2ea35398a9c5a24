namespace pumpkinBanner
{
	/// <summary>
	/// A banner implementation as PumpkinBanner drives it.
	/// </summary>
	public interface IBannerProvider
	{
		bool bannerVisible { get; set; }

		BannerLayout layout { get; set; }

		void initBanner(BannerOptions options);

		/// <summary>
		/// Releases the banner; the provider is not used afterwards.
		/// </summary>
		void shutdown();
	}
}
