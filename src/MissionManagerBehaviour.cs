using UnityEngine;
using System.Collections.Generic;
using pumpkin.core.net;

/**
	Principle. Script is attached to a dynamic gameobject that handle growing all the runtime stuff needed for this to work. 
    It is responsible for listening then reacting to triggers to mutate game state.
 */

public class MissionManagerBehaviour : MonoBehaviour
{
	
	public MissionBehaviour activePrimaryMission;
	public List<string> activePickupSelectors = new List<string>();
	public List<MissionBehaviour> activeMissions = new List<MissionBehaviour>();
	public List<MissionBehaviour> completedMissions = new List<MissionBehaviour>();
	public static MissionManagerBehaviour instance;
	
	public void Awake()
	{
		instance = this;
	}
	
	// init requirement, to activate a mission. A primary mission is refused while another primary is active.
	
	public MissionBehaviour instanceMission(MissionEntryVO entry, MissionStateVO state) 
	{
		if (entry.isPrimary && activePrimaryMission != null) {
			Debug.LogError("Failed to instance mission " + entry.name + ", Primary mission " + activePrimaryMission + " is already active!");
			return null;
		}
		
		
		var result = (MissionBehaviour)gameObject.AddComponent(entry.monoBehaviour);
		if (result == null) {
			return null;
		}
		result.missionManager = this;
		result.missionEntry = entry;
		result.missionState = state;
		// copy and paste the attributes in the valueObject onto the Behaviour Object
		if (entry.proporties != null) {
			ValueObject.copyAttributes(entry.proporties, result);
		}
		result.OnMissionInitialise();
		activeMissions.Add(result);
		if (entry.isPrimary) {
			activePrimaryMission = result;
	
		}
		
		return result;
	}
	
	// Desperate kill to locked running co-routines.
	public void killAllMissionCoRoutines()
	{
		// Only stops coroutines on active missions, not on completed ones.
		for (var i = 0; i < activeMissions.Count; ++i)  {
			activeMissions[i].StopAllCoroutines();
		}
	}
}
