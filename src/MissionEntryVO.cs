using System;
using System.Collections.Generic;

using pumpkin.core.net;

/// <summary>
/// A mission, from levelData/MissionEntry_all.json. monoBehaviour names the MissionBehaviour
/// class that runs it and proporties are copied onto that behaviour's fields. levelId is the
/// level it belongs to; a skirmish mission is the one mission of that level's skirmish runs.
/// </summary>
[Serializable]
public class MissionEntryVO : ValueObject
{
	// position in the mission list, set on load
	public int id = -1;

	public string name;
	public string description;
	public string levelId;
	public bool isPrimary = false;
	public bool isSkirmish = false;
	public string monoBehaviour;
	public Dictionary<string, object> proporties;
	public int targetCount = 1;
	public int rewardStars = 0;

	public MissionEntryVO()
	{
	}
}
