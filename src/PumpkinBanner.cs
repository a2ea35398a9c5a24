/*
 * Static banner facade that wraps one IBannerProvider and passes its visibility through. It also
 * holds click and load callback lists that fireBannerClickedCallback and fireBannerLoadedCallback
 * raise. setBannerProvider hides and shuts down the current provider, then asks the virtual
 * instanceBannerProviderImpl for a new one. The base factory returns null, so without an override
 * the banner stays unsupported. Visibility calls are no-ops while no provider is set.
 */
using System;
using pumpkinBanner;

public class PumpkinBanner
{
	public delegate void BannerClickedCallback(PumpkinBanner banner);

	public delegate void BannerLoadedCallback(PumpkinBanner banner);

	public static PumpkinBanner instance;

	public IBannerProvider bannerProviderImpl;

	private BannerClickedCallback m_BannerClickedCallbacks;

	private BannerLoadedCallback m_BannerLoadedCallbacks;

	public event BannerClickedCallback bannerClickedEvent
	{
		add
		{
			m_BannerClickedCallbacks = (BannerClickedCallback)Delegate.Combine(m_BannerClickedCallbacks, value);
		}
		remove
		{
			m_BannerClickedCallbacks = (BannerClickedCallback)Delegate.Remove(m_BannerClickedCallbacks, value);
		}
	}

	public event BannerLoadedCallback bannerLoadedEvent
	{
		add
		{
			m_BannerLoadedCallbacks = (BannerLoadedCallback)Delegate.Combine(m_BannerLoadedCallbacks, value);
		}
		remove
		{
			m_BannerLoadedCallbacks = (BannerLoadedCallback)Delegate.Remove(m_BannerLoadedCallbacks, value);
		}
	}

	public bool bannerVisible
	{
		get
		{
			if (bannerProviderImpl == null)
			{
				return false;
			}
			return bannerProviderImpl.bannerVisible;
		}
		set
		{
			// Setting visibility with no provider is silently ignored, and reading it then gives
			// false.
			if (bannerProviderImpl != null)
			{
				bannerProviderImpl.bannerVisible = value;
			}
		}
	}

	public void setBannerProvider(BannerProvider provider)
	{
		if (bannerProviderImpl != null)
		{
			// The old provider is hidden before shutdown so that no banner stays on screen after
			// it is dropped.
			bannerProviderImpl.bannerVisible = false;
			bannerProviderImpl.shutdown();
			bannerProviderImpl = null;
		}
		// None leaves the facade with no provider once the old one has been released.
		if (provider == BannerProvider.None)
		{
			return;
		}
		if (provider == BannerProvider.Auto)
		{
		}
		setBannerProviderImpl(instanceBannerProviderImpl(provider));
	}

	protected virtual IBannerProvider instanceBannerProviderImpl(BannerProvider provider)
	{
		return null;
	}

	/// <summary>
	/// Replaces the provider without hiding or shutting down the previous one, unlike
	/// setBannerProvider.
	/// </summary>
	public void setBannerProviderImpl(IBannerProvider impl)
	{
		bannerProviderImpl = impl;
	}

	public void fireBannerClickedCallback()
	{
		// Raises the event for every subscriber; with no subscribers nothing happens.
		if (m_BannerClickedCallbacks != null)
		{
			m_BannerClickedCallbacks(this);
		}
	}

	public void fireBannerLoadedCallback()
	{
		if (m_BannerLoadedCallbacks != null)
		{
			m_BannerLoadedCallbacks(this);
		}
	}

	public bool isBannerSupported
	{
		get
		{
			return bannerProviderImpl != null;
		}
	}
}
