using System;

using pumpkin.core.net;

/// <summary>
/// One player xp level, from levelData/LevelUp_all.json: the stars needed to complete it and the
/// coins given when it is reached.
/// </summary>
[Serializable]
public class LevelUpVO : ValueObject
{
	public int levelId;
	public string displayName;
	public int xpRequired;
	public int rewardCoins;

	public LevelUpVO()
	{
	}
}
