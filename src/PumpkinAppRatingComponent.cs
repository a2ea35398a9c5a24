using UnityEngine;

/// <summary>
/// Scene component whose Awake creates the static PumpkinAppRating instance through the virtual
/// doComponentInit. The base version sets no provider, so rating stays unsupported unless a
/// subclass overrides it.
/// </summary>
public class PumpkinAppRatingComponent : MonoBehaviour
{
	public string appId;

	public int usesUntilPrompt;

	public bool debug;

	public bool verbose = true;

	public int daysUntilPrompt = 2;

	public int significantEventsUntilPrompt = 1;

	public int timeBeforeReminding = 7;

	public static PumpkinAppRatingComponent instance
	{
		get
		{
			// Searches the scene on every access and returns null when no such component exists.
			return Object.FindObjectOfType<PumpkinAppRatingComponent>();
		}
	}

	private void Awake()
	{
		doComponentInit();
	}

	protected virtual void doComponentInit()
	{
		// Each Awake replaces the static instance, so the last component to wake wins.
		PumpkinAppRating.instance = new PumpkinAppRating();
	}
}
