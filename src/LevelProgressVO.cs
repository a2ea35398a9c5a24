using System;
using System.Collections.Generic;

using pumpkin.core.net;

/// <summary>
/// The player's progress on one level, kept in PlayerProgressVO.completedLevels.
/// available: the level has been reached (its unlock was given or queued). isNew: reached but the
/// unlock has not been shown on the map yet. A level is unlocked, and playable, once it is
/// available, shown and allowed by the player's xp level.
/// </summary>
[Serializable]
public class LevelProgressVO : ValueObject
{
	public string levelId;
	public bool available = false;
	public bool isNew = false;
	public bool shownLevelUnlock = false;
	public int playCount = 0;
	public int completedCount = 0;
	// NetUtils.time() of the last play
	public uint lastPlayTime = 0;
	public LevelStatsVO LastLevelStats = new LevelStatsVO();
	public List<MissionStateVO> activeMissions = new List<MissionStateVO>();

	public LevelProgressVO()
	{
	}

	/// <summary>
	/// The level this progress is for, or null when the map has no such level.
	/// </summary>
	public MapLevelInfoVO mapLevelInfo
	{
		get
		{
			if (MapService.instance == null)
			{
				return null;
			}
			return MapService.instance.findLevelById(levelId);
		}
	}

	/// <summary>
	/// True when the player's xp level is at least the level's requiredXpLevel. A level missing
	/// from the map has no requirement.
	/// </summary>
	public bool isAvilableForPlayerXPLevel
	{
		get
		{
			MapLevelInfoVO levelInfo = mapLevelInfo;
			if (levelInfo == null || levelInfo.requiredXpLevel <= 0)
			{
				return true;
			}
			if (GameConfigComponent.instance == null || GameConfigComponent.instance.playerProgress == null)
			{
				return true;
			}
			return GameConfigComponent.instance.playerProgress.xpLevel >= levelInfo.requiredXpLevel;
		}
	}

	public bool isUnlocked
	{
		get
		{
			return available && !isNew && isAvilableForPlayerXPLevel;
		}
	}

	/// <summary>
	/// Seconds since the level was last played; -1 if it never was.
	/// </summary>
	public float getTimeSinceLevelPlayed()
	{
		if (lastPlayTime == 0)
		{
			return -1;
		}
		return (float)((double)NetUtils.time() - (double)lastPlayTime);
	}

	/// <summary>
	/// One line per mission state: id, name, count/target, completed and rewarded flags.
	/// </summary>
	public static string dumpMissions(List<MissionStateVO> missions)
	{
		if (missions == null)
		{
			return "missions: null";
		}

		string res = "missions: " + missions.Count + "\n";
		for (int i = 0; i < missions.Count; i++)
		{
			MissionStateVO state = missions[i];
			if (state == null)
			{
				res += " [" + i + "] null\n";
				continue;
			}
			MissionEntryVO entry = state.getMissionEntry();
			string name = entry != null ? entry.name : "?";
			int targetCount = entry != null ? entry.targetCount : 0;
			res += " [" + i + "] id=" + state.missionId + " " + name + " " + state.count + "/" + targetCount +
				" completed=" + state.completed + " processedReward=" + state.processedReward + "\n";
		}
		return res;
	}
}
