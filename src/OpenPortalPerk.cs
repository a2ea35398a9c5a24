/*
 * Perk whose activation runs a coroutine that gets an exit position from the level builder, spawns
 * an exit portal there, opens it and links it to the active primary mission.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OpenPortalPerk : PerkBehaviour
{
		LevelExitBehaviour checkPoint;

		public override void OnActivate ()
		{
				StartCoroutine (OpenPortal ());
		}
		
		IEnumerator OpenPortal ()
		{
				// Receives the position from the builder coroutine; only the first entry is read.
				List<Vector3> boxedResult = new List<Vector3> ();
				yield return StartCoroutine (VeryBasicLevelBuilderBehaviour.instance.PlaceBestExitGatePosition (boxedResult, 1.24f)); 
		
				GameObject checkPointObj = (GameObject)Instantiate ((GameObject)Resources.Load ("Prefabs/ExitPortal"));
		
				checkPointObj.transform.position = boxedResult [0];
				checkPoint = checkPointObj.GetComponent<LevelExitBehaviour> ();
				checkPointObj.SendMessage ("OpenDoor");
		
				//normal mission
				checkPoint.completionMissionOnExit = MissionManagerBehaviour.instance.activePrimaryMission as BaseObjectiveMissionBehaviour;
		}

		public override void OnPerkExpire ()
		{
				// Coroutines are stopped first, so a portal that is still being placed is never
				// spawned after expiry.
				StopAllCoroutines ();
				if (checkPoint) {
						checkPoint.destroyPortal ();
				}
		}
}
