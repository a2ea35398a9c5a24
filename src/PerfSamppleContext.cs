/// <summary>
/// What a performance sample was taken during: the menu screens or a level being played. It is
/// stored with each GamePerfStats so the reports can be told apart.
/// </summary>
public enum PerfSamppleContext
{
	UI,
	GamePlay
}
