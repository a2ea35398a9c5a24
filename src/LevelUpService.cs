using System;
using System.Collections.Generic;

/// <summary>
/// The player xp levels loaded by GameConfigComponent into cachedLevelUpLogic, sorted by levelId.
/// </summary>
public class LevelUpService
{
	protected static LevelUpService g_LevelUpService = null;

	public List<LevelUpVO> cachedLevelUpLogic = new List<LevelUpVO>();

	/// <summary>
	/// The last LevelUpService created.
	/// </summary>
	public static LevelUpService instance
	{
		get { return g_LevelUpService; }
	}

	public LevelUpService()
	{
		g_LevelUpService = this;
	}

	/// <summary>
	/// Null when there is no such xp level, e.g. past the highest one.
	/// </summary>
	public LevelUpVO getByLevelId(int levelId)
	{
		if (cachedLevelUpLogic == null)
		{
			return null;
		}
		for (int i = 0; i < cachedLevelUpLogic.Count; i++)
		{
			if (cachedLevelUpLogic[i].levelId == levelId)
			{
				return cachedLevelUpLogic[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The highest xp level, or null when none are loaded.
	/// </summary>
	public LevelUpVO getMaxLevel()
	{
		LevelUpVO max = null;
		if (cachedLevelUpLogic == null)
		{
			return null;
		}
		for (int i = 0; i < cachedLevelUpLogic.Count; i++)
		{
			if (max == null || cachedLevelUpLogic[i].levelId > max.levelId)
			{
				max = cachedLevelUpLogic[i];
			}
		}
		return max;
	}
}
