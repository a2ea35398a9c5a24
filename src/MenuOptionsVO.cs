using pumpkin.core.net;

/// <summary>
/// Level options passed when the menu level loads: which screen to open, and what the gamble
/// screen and map should show on return.
/// </summary>
public class MenuOptionsVO : ValueObject
{
	public string openScreenId;

	public string lastLevelId;

	// gamble
	public string lookAtGambleId;
	public int gambleReward = 0;
	public bool isGameEnd = false;

	public MenuOptionsVO()
	{
	}

	public MenuOptionsVO(string openScreenId)
	{
		this.openScreenId = openScreenId;
	}
}
