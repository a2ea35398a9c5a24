using System.Collections.Generic;

/// <summary>
/// Orders xp levels by levelId, lowest first.
/// </summary>
public class LevelUpSorter : IComparer<LevelUpVO>
{
	public int Compare(LevelUpVO a, LevelUpVO b)
	{
		return a.levelId.CompareTo(b.levelId);
	}
}
