namespace pumpkinBanner
{
	/// <summary>
	/// Where on the screen the banner sits.
	/// </summary>
	public enum BannerLayout
	{
		TopCenter,
		TopRight,
		CenterLeft,
		BottomCenter
	}
}
