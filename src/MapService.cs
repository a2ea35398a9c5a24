using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The towns and levels of the map, loaded by GameConfigComponent into cachedTowns, indexed by
/// level id, with the missions of each level.
/// </summary>
public class MapService
{
	protected static MapService g_MapService = null;

	public List<TownEntryVO> cachedTowns = new List<TownEntryVO>();

	protected Dictionary<string, MapLevelInfoVO> m_LevelIndex = new Dictionary<string, MapLevelInfoVO>();

	protected Dictionary<string, List<MissionEntryVO>> m_LevelMissions = new Dictionary<string, List<MissionEntryVO>>();

	/// <summary>
	/// The last MapService created.
	/// </summary>
	public static MapService instance
	{
		get { return g_MapService; }
	}

	public MapService()
	{
		g_MapService = this;
	}

	/// <summary>
	/// Links every level to its town and position in it, marks the survival levels and the last
	/// story level of the last town, and indexes the levels by uniqueLevelId. Run after cachedTowns
	/// changes.
	/// </summary>
	public void createIndex()
	{
		m_LevelIndex.Clear();

		MapLevelInfoVO lastLevel = null;
		for (int t = 0; t < cachedTowns.Count; t++)
		{
			TownEntryVO town = cachedTowns[t];
			if (town.levels == null)
			{
				town.levels = new List<MapLevelInfoVO>();
			}
			if (town.survivalLevels == null)
			{
				town.survivalLevels = new List<MapLevelInfoVO>();
			}

			for (int i = 0; i < town.levels.Count; i++)
			{
				MapLevelInfoVO level = town.levels[i];
				level.parentTown = town;
				level.townLevelIndex = i;
				level.isLastLevel = false;
				addToIndex(level);
				lastLevel = level;
			}

			for (int i = 0; i < town.survivalLevels.Count; i++)
			{
				MapLevelInfoVO level = town.survivalLevels[i];
				level.parentTown = town;
				level.townLevelIndex = i;
				level.isSurvival = true;
				level.isLastLevel = false;
				addToIndex(level);
			}
		}

		if (lastLevel != null)
		{
			lastLevel.isLastLevel = true;
		}
	}

	protected void addToIndex(MapLevelInfoVO level)
	{
		if (string.IsNullOrEmpty(level.uniqueLevelId))
		{
			Debug.LogWarning("MapService level without uniqueLevelId: " + level.displayName);
			return;
		}
		if (m_LevelIndex.ContainsKey(level.uniqueLevelId))
		{
			Debug.LogWarning("MapService duplicate level id: " + level.uniqueLevelId);
		}
		m_LevelIndex[level.uniqueLevelId] = level;
	}

	public MapLevelInfoVO findLevelById(string levelId)
	{
		if (levelId == null || !m_LevelIndex.ContainsKey(levelId))
		{
			return null;
		}
		return m_LevelIndex[levelId];
	}

	/// <summary>
	/// Every level in map order: town by town, the story levels and then, if asked, the town's
	/// survival levels.
	/// </summary>
	public List<MapLevelInfoVO> getAllLevels(bool includeSurvival = true)
	{
		List<MapLevelInfoVO> res = new List<MapLevelInfoVO>();
		for (int t = 0; t < cachedTowns.Count; t++)
		{
			TownEntryVO town = cachedTowns[t];
			if (town.levels != null)
			{
				res.AddRange(town.levels);
			}
			if (includeSurvival && town.survivalLevels != null)
			{
				res.AddRange(town.survivalLevels);
			}
		}
		return res;
	}

	public TownEntryVO getTownByName(string name)
	{
		for (int t = 0; t < cachedTowns.Count; t++)
		{
			if (cachedTowns[t].name == name)
			{
				return cachedTowns[t];
			}
		}
		return null;
	}

	/// <summary>
	/// Gives the missions to the levels named by their levelId: a skirmish mission, or any mission
	/// of a survival level, becomes the level's skirmishMission (the first one found), the others
	/// are the level's missions. Missions naming no known level are skipped.
	/// </summary>
	public void importMissionsFromTownLevels(List<MissionEntryVO> missions)
	{
		m_LevelMissions.Clear();

		List<MapLevelInfoVO> levels = getAllLevels(true);
		for (int i = 0; i < levels.Count; i++)
		{
			levels[i].skirmishMission = null;
		}

		if (missions == null)
		{
			return;
		}

		for (int i = 0; i < missions.Count; i++)
		{
			MissionEntryVO mission = missions[i];
			if (mission == null || string.IsNullOrEmpty(mission.levelId))
			{
				continue;
			}

			MapLevelInfoVO level = findLevelById(mission.levelId);
			if (level == null)
			{
				Debug.LogWarning("Mission " + mission.name + " names unknown level " + mission.levelId);
				continue;
			}

			if (mission.isSkirmish || level.isSurvival)
			{
				if (level.skirmishMission == null)
				{
					level.skirmishMission = mission;
				}
				continue;
			}

			if (!m_LevelMissions.ContainsKey(level.uniqueLevelId))
			{
				m_LevelMissions[level.uniqueLevelId] = new List<MissionEntryVO>();
			}
			m_LevelMissions[level.uniqueLevelId].Add(mission);
		}
	}

	/// <summary>
	/// The missions of a level in mission file order; empty when it has none.
	/// </summary>
	public List<MissionEntryVO> getLevelMissions(string levelId)
	{
		if (levelId == null || !m_LevelMissions.ContainsKey(levelId))
		{
			return new List<MissionEntryVO>();
		}
		return m_LevelMissions[levelId];
	}

	/// <summary>
	/// The first story level is always reachable: a profile where it is not is given it.
	/// </summary>
	public void ensureFirstLevelUnlocked()
	{
		List<MapLevelInfoVO> levels = getAllLevels(false);
		if (levels.Count == 0 || GameConfigComponent.instance == null || GameConfigComponent.instance.playerProgress == null)
		{
			return;
		}

		MapLevelInfoVO firstLevel = levels[0];
		LevelProgressVO progress = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(firstLevel.uniqueLevelId, true);
		if (!progress.available)
		{
			firstLevel.unlockLevel(false, true, true);
		}
	}

	/// <summary>
	/// For players whose map gained levels in an update: every level gets a progress entry, and
	/// every completed story level has the level after it reached, queuing the missing unlocks.
	/// </summary>
	public void ensureUpdateUsersHaveLevelUnlocks()
	{
		if (GameConfigComponent.instance == null || GameConfigComponent.instance.playerProgress == null)
		{
			return;
		}

		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		List<MapLevelInfoVO> levels = getAllLevels(true);
		for (int i = 0; i < levels.Count; i++)
		{
			LevelProgressVO progress = playerProgress.getLevelProgressForLevelId(levels[i].uniqueLevelId, true);
			if (progress.completedCount > 0 && !levels[i].isSurvival)
			{
				levels[i].unlockNextLevel(true);
			}
		}
	}
}
