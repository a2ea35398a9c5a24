// Stand-in for the platform's app rating prompt (no store here): counts significant events in the prefs, as the platform keeps them, and logs the prompt it would show.
using UnityEngine;

public class AppRatingPrompt
{
	private const string PREFS_KEY = "AppRatingPrompt_significantEvents";

	public int significantEventsUntilPrompt = 1;

	public bool isAppRatingAvailable
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Counts the event. Once allowRating is true and the count reaches significantEventsUntilPrompt,
	/// logs the prompt and counts again from zero (as if the player chose to be reminded later).
	/// </summary>
	public void notifyDidSignificantEvent(bool allowRating)
	{
		int events = PlayerPrefs.GetInt(PREFS_KEY) + 1;
		if (allowRating && events >= significantEventsUntilPrompt)
		{
			Debug.Log("AppRatingPrompt: would ask the player to rate the app (after " + events + " significant events)");
			events = 0;
		}
		PlayerPrefs.SetInt(PREFS_KEY, events);
	}
}
