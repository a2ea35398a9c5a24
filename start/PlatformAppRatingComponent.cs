// The platform plug-in's rating component, which the host stands in for: its rating object asks the
// platform's prompt (AppRatingPrompt) with this component's settings.

public class PlatformAppRatingComponent : PumpkinAppRatingComponent, ISimpleAppRatingProvider
{
	AppRatingPrompt prompt = new AppRatingPrompt();

	public bool isAppRatingAvailable { get { return prompt.isAppRatingAvailable; } }

	protected override void doComponentInit()
	{
		PumpkinAppRating.instance = new PumpkinAppRating { appRatiginProvider = this };
	}

	/// Reads significantEventsUntilPrompt as it counts: the host sets it after Awake.
	public void notifyDidSignificantEvent(bool allowRating)
	{
		prompt.significantEventsUntilPrompt = significantEventsUntilPrompt;
		prompt.notifyDidSignificantEvent(allowRating);
	}
}
