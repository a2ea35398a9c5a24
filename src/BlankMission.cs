/*
 * Placeholder mission that only logs warnings on initialisation and completion; its own completion
 * check always returns false.
 */
using UnityEngine;

public class BlankMission : MissionBehaviour
{

	void OnDestroy()
	{
	}

	public override void OnMissionInitialise()
	{
		Debug.LogWarning("BlankMIssion - OnInitialise");	
	}
	
	public override bool OnIsCompleted ()
	{
		return false;
	}
	
	public override void OnMissionCompleted()
	{
		Debug.LogWarning("BlankMIssion - OnMissionCompleted");	
	}
}
