using pumpkin.core.net;

/// <summary>
/// Bounds for the user adjustable settings: the settings sliders use them as their ranges and
/// GameConfigVO.applyLimits clamps the settings into them.
/// </summary>
public class GameConfigLimitsVO : ValueObject
{
	public int minFps = 15;
	public int maxFps = 60;

	public int maxGibs = 128;
	public int maxCivBloodDecals = 64;
}
