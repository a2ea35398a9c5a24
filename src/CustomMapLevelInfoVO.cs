using pumpkin.core.net;

/// <summary>
/// Level options for a run of a map level in another mode; mapLevelInfo is the level itself and
/// is set by CongaUIController.playMapLevel.
/// </summary>
public class CustomMapLevelInfoVO : ValueObject
{
	public MapLevelInfoVO mapLevelInfo;

	public bool isSkirmish = false;

	public CustomMapLevelInfoVO()
	{
	}
}
