using System;

using pumpkin.core.net;

/// <summary>
/// Stats of a level. During a run the HUD fills one for that run; each level's progress keeps
/// one with the running totals and best values, plus the "last" values of the latest run.
/// </summary>
[Serializable]
public class LevelStatsVO : ValueObject
{
	public string levelId;

	// last run
	public bool lastWasSkirmish = false;
	public bool lastWasCustom = false;
	public uint lastLevelTime = 0;
	public int lastLevelRetries = 0;
	public int lastMinesDisarmed = 0;
	public int lastX2Combos = 0;
	public int lastX3Combos = 0;
	public int lastX4Combos = 0;
	public int lengthAtEnd = 0;
	public string[] pickupsCollected = new string[0];
	public bool primaryMissionCompleted = false;

	// totals
	public uint totalLevelTime = 0;
	public uint totalSkirmishLevelTime = 0;
	public int totalCombos = 0;
	public int civiliansCollected = 0;
	public int gibsCollected = 0;
	public int pickupsCollectedTotal = 0;
	public int minesDetonated = 0;
	public int totalMinesDisarmed = 0;
	public int totalX2Combos = 0;
	public int totalX3Combos = 0;
	public int totalX4Combos = 0;

	// best
	public int maxLength = 0;
	public int maxLengthLastBest = 0;

	public LevelStatsVO()
	{
	}

	/// <summary>
	/// Clears the values of the last run; totals and bests stay.
	/// </summary>
	public void resetLastStats()
	{
		lastWasSkirmish = false;
		lastWasCustom = false;
		lastLevelTime = 0;
		lastLevelRetries = 0;
		lastMinesDisarmed = 0;
		lastX2Combos = 0;
		lastX3Combos = 0;
		lastX4Combos = 0;
		lengthAtEnd = 0;
		pickupsCollected = new string[0];
		primaryMissionCompleted = false;
	}

	/// <summary>
	/// Adds this run's counts to the totals of other, raises its best length, and hands over the
	/// end of run results. The caller copies the remaining "last" values itself.
	/// </summary>
	public void updateLastToTotalsTo(LevelStatsVO other)
	{
		if (other == null)
		{
			return;
		}

		other.levelId = levelId;

		other.totalLevelTime += lastLevelTime;
		other.totalCombos += totalCombos;
		other.civiliansCollected += civiliansCollected;
		other.gibsCollected += gibsCollected;
		other.pickupsCollectedTotal += pickupsCollectedTotal;
		other.minesDetonated += minesDetonated;
		other.totalMinesDisarmed += lastMinesDisarmed;
		other.totalX2Combos += lastX2Combos;
		other.totalX3Combos += lastX3Combos;
		other.totalX4Combos += lastX4Combos;

		if (maxLength > other.maxLength)
		{
			other.maxLength = maxLength;
		}

		other.lengthAtEnd = lengthAtEnd;
		other.pickupsCollected = pickupsCollected;
		other.primaryMissionCompleted = primaryMissionCompleted;
		other.lastWasSkirmish = lastWasSkirmish;
		other.lastWasCustom = lastWasCustom;
	}
}
