using System;
using System.Collections.Generic;

/// <summary>
/// The missions loaded by GameConfigComponent into cachedMissions (a mission's id is its position
/// there), and the mission states of each level's progress.
/// </summary>
public class MissionService
{
	protected static MissionService g_MissionService = null;

	public List<MissionEntryVO> cachedMissions = new List<MissionEntryVO>();

	/// <summary>
	/// The last MissionService created.
	/// </summary>
	public static MissionService instance
	{
		get { return g_MissionService; }
	}

	public MissionService()
	{
		g_MissionService = this;
	}

	public MissionEntryVO getMissionByName(string name)
	{
		if (cachedMissions == null)
		{
			return null;
		}
		for (int i = 0; i < cachedMissions.Count; i++)
		{
			if (cachedMissions[i].name == name)
			{
				return cachedMissions[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Gives the level progress one mission state per mission of the level, keeping the states it
	/// has. Without force a progress that already has states is left as it is; with force states
	/// are added for new missions and dropped for missions the level no longer has.
	/// </summary>
	public void generateAllMissionsForLevelInfo(MapLevelInfoVO levelInfo, LevelProgressVO progress, bool force = false)
	{
		if (levelInfo == null || progress == null)
		{
			return;
		}
		if (progress.activeMissions == null)
		{
			progress.activeMissions = new List<MissionStateVO>();
		}
		if (!force && progress.activeMissions.Count > 0)
		{
			return;
		}

		List<MissionEntryVO> levelMissions = MapService.instance.getLevelMissions(levelInfo.uniqueLevelId);

		for (int i = progress.activeMissions.Count - 1; i >= 0; i--)
		{
			MissionStateVO state = progress.activeMissions[i];
			if (state == null || !levelMissions.Contains(state.getMissionEntry()))
			{
				progress.activeMissions.RemoveAt(i);
			}
		}

		for (int i = 0; i < levelMissions.Count; i++)
		{
			MissionEntryVO mission = levelMissions[i];
			bool found = false;
			for (int j = 0; j < progress.activeMissions.Count; j++)
			{
				if (progress.activeMissions[j].missionId == mission.id)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				MissionStateVO state = new MissionStateVO();
				state.missionId = mission.id;
				progress.activeMissions.Add(state);
			}
		}
	}
}
