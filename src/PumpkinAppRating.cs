/// <summary>
/// Static facade over an ISimpleAppRatingProvider. It forwards significant events to the provider
/// and reports rating support, and it does nothing or reports false while no instance or provider
/// is set.
/// </summary>
public class PumpkinAppRating
{
	public static PumpkinAppRating instance;

	public ISimpleAppRatingProvider appRatiginProvider;

	public void notifyDidSignificantEvent(bool allowRating)
	{
		if (appRatiginProvider != null)
		{
			appRatiginProvider.notifyDidSignificantEvent(allowRating);
		}
	}

	public static bool isAppRatingSupported
	{
		get
		{
			// Each missing link in instance, then provider, makes this report false instead of
			// throwing.
			if (instance == null)
			{
				return false;
			}
			if (instance.appRatiginProvider == null)
			{
				return false;
			}
			return instance.appRatiginProvider.isAppRatingAvailable;
		}
	}
}
