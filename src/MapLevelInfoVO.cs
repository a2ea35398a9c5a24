using System;
using System.Collections.Generic;

using pumpkin.core.net;
using pumpkin.analytics;

/// <summary>
/// A level on the map, from the town entries of levelData/local_Towns_all.json. parentTown,
/// townLevelIndex and isLastLevel are set by MapService.createIndex, skirmishMission by
/// MapService.importMissionsFromTownLevels.
/// </summary>
[Serializable]
public class MapLevelInfoVO : ValueObject
{
	public string uniqueLevelId;
	public string unityLevelName;
	public string displayName;
	public int dayNumber;
	public int difficultyLevel;
	public int requiredXpLevel = 0;
	public bool isSurvival = false;
	public bool enablePerks = true;
	public bool showDeathStoreHint = false;
	public string levelMusic;
	public string gameCenterScoreboard;
	public Dictionary<string, object> levelOptions;

	//from index

	public int townLevelIndex = -1;
	public bool isLastLevel = false;
	public MissionEntryVO skirmishMission;

	protected TownEntryVO m_ParentTown;

	public MapLevelInfoVO()
	{
	}

	/// <summary>
	/// A property rather than a field, so the town (which lists this level) is not copied or
	/// serialised with the level.
	/// </summary>
	public TownEntryVO parentTown
	{
		get { return m_ParentTown; }
		set { m_ParentTown = value; }
	}

	/// <summary>
	/// The level before this one in its town: the previous story level, or for a survival level
	/// the town's last story level. Null for the first level of a town.
	/// </summary>
	public MapLevelInfoVO getPrevTownLevel()
	{
		if (parentTown == null || parentTown.levels == null)
		{
			return null;
		}
		if (isSurvival)
		{
			return parentTown.levels.Count > 0 ? parentTown.levels[parentTown.levels.Count - 1] : null;
		}
		if (townLevelIndex <= 0 || townLevelIndex > parentTown.levels.Count)
		{
			return null;
		}
		return parentTown.levels[townLevelIndex - 1];
	}

	/// <summary>
	/// Makes the level available to the player. With queue the unlock is only queued in player
	/// progress and the level stays locked until the map has shown it (MapLevelUnlock then unlocks
	/// it with force). A level the player's xp level does not allow yet is marked reached and left
	/// for MapLevelUnlock.autoAddXpLevelUnlockedMaps, unless ignoreXpLevel. Returns false when
	/// nothing was unlocked or queued: the level was already reached (and not forced), or it waits
	/// for the xp level.
	/// </summary>
	public bool unlockLevel(bool queue = false, bool force = false, bool ignoreXpLevel = false)
	{
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		LevelProgressVO progress = playerProgress.getLevelProgressForLevelId(uniqueLevelId, true);

		if (progress.available && !force)
		{
			return false;
		}

		bool wasUnlocked = progress.available && !progress.isNew;
		progress.available = true;

		if (!ignoreXpLevel && !progress.isAvilableForPlayerXPLevel)
		{
			if (!wasUnlocked)
			{
				progress.isNew = true;
			}
			return false;
		}

		if (queue)
		{
			if (wasUnlocked)
			{
				return false;
			}
			progress.isNew = true;
			playerProgress.queueLevelUnlock(uniqueLevelId);
			return true;
		}

		progress.isNew = false;
		Analytics.track(GameConstants.TRACK_UNLOCK_LEVEL, CoreApplication.Hash("l", uniqueLevelId));
		return true;
	}

	/// <summary>
	/// Unlocks the next story level of the town. After the town's last story level, its survival
	/// levels and the first level of the next town are unlocked instead. Survival levels lead
	/// nowhere.
	/// </summary>
	public bool unlockNextLevel(bool queue = false)
	{
		if (parentTown == null || isSurvival)
		{
			return false;
		}

		int nextIndex = townLevelIndex + 1;
		if (nextIndex < parentTown.levels.Count)
		{
			return parentTown.levels[nextIndex].unlockLevel(queue);
		}

		if (parentTown.survivalLevels != null)
		{
			for (int i = 0; i < parentTown.survivalLevels.Count; i++)
			{
				parentTown.survivalLevels[i].unlockLevel(queue);
			}
		}

		return parentTown.unlockNextTown(queue);
	}
}
