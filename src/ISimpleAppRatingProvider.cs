/// <summary>
/// A platform app rating prompt, attached to PumpkinAppRating.
/// </summary>
public interface ISimpleAppRatingProvider
{
	/// <summary>
	/// True when the platform can show a rating prompt.
	/// </summary>
	bool isAppRatingAvailable { get; }

	/// <summary>
	/// Counts a significant event; the prompt may show when allowRating is true.
	/// </summary>
	void notifyDidSignificantEvent(bool allowRating);
}
