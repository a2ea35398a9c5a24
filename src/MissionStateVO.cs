using System;

using pumpkin.core.net;

/// <summary>
/// The player's state of one mission: its progress count, whether it is completed and whether
/// its reward has been given.
/// </summary>
[Serializable]
public class MissionStateVO : ValueObject
{
	public int missionId = -1;
	public int count = 0;
	public bool completed = false;
	public bool processedReward = false;

	public MissionStateVO()
	{
	}

	/// <summary>
	/// The mission this state is for, or null when missionId is not a loaded mission.
	/// </summary>
	public MissionEntryVO getMissionEntry()
	{
		if (MissionService.instance == null || MissionService.instance.cachedMissions == null)
		{
			return null;
		}
		if (missionId < 0 || missionId >= MissionService.instance.cachedMissions.Count)
		{
			return null;
		}
		return MissionService.instance.cachedMissions[missionId];
	}

	public void setCompleted()
	{
		completed = true;
	}
}
