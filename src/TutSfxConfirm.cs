/// <summary>
/// Sound that goes with a tutorial or mission speech bubble: the speech pop, a right or wrong
/// action confirmation, or no sound at all.
/// </summary>
public enum TutSfxConfirm
{
	None,
	SpeechPop,
	Positive,
	Negative
}
