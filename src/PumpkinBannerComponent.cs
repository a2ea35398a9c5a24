/*
 * Scene component whose Awake builds a new PumpkinBanner, selects the configured provider, and
 * initialises the provider with the component's layout and options.
 */
using pumpkinBanner;
using UnityEngine;

public class PumpkinBannerComponent : MonoBehaviour
{
	public BannerProvider bannerProvider = BannerProvider.Auto;

	public BannerOptions bannerOptions = new BannerOptions();

	public BannerLayout bannerLayout = BannerLayout.TopCenter;

	public static PumpkinBannerComponent instance
	{
		get
		{
			// Searches the scene on every access and returns null when no such component exists.
			return Object.FindObjectOfType<PumpkinBannerComponent>();
		}
	}

	private void Awake()
	{
		doComponentInit();
	}

	public void doComponentInit()
	{
		PumpkinBanner.instance = new PumpkinBanner();
		PumpkinBanner.instance.setBannerProvider(bannerProvider);
		if (PumpkinBanner.instance.bannerProviderImpl != null)
		{
			// The layout is assigned before initBanner so that the banner is created in its
			// configured position.
			PumpkinBanner.instance.bannerProviderImpl.layout = bannerLayout;
			PumpkinBanner.instance.bannerProviderImpl.initBanner(bannerOptions);
		}
	}
}
