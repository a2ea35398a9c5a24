/*
 * Runs a single zombie-count objective. OnDoObjectives enables the scene's LevelIntroBehaviour,
 * picks a random target when objectiveTotal is not positive, then yields to MissionMain.
 * MissionMain polls about twice a second, updates a progress bar and occasional speech, and tops
 * up civilians when none remain. On reaching the target or a debug skip, it plays a closing line
 * and opens the exit door. OnIsCompleted always returns false, so the mission's end is driven by
 * MissionMain alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.core.text;
	
public class SingleCivilianWaveMission : BaseObjectiveMissionBehaviour
{
	public int objectiveTotal = 0;
		
	private ObjectiveDestructableBehaviour [] objectives;
	
	private LevelIntroBehaviour intro;
	
	public int civilianCount = 0;
	public int zombieCount = 0;
	public int bonusCount = 0;
	
	public string missionProgressDesc = "ID_HUD_GUZZLE_ALL_HUMANS";

	/// <summary>
	/// Random.Range(int, int) excludes its maximum, so these defaults give a target of 10 to 19.
	/// </summary>
	public int objectiveRandomMinTotal = 10;
	public int objectiveRandomMaxTotal = 20;
	public int bonusSpawnCivMin = 2;
	public int bonusSpawnCivMax = 6;
	/// <summary>
	/// With these defaults, Range(2,3) always returns 2, so the third consecutive tick without
	/// civilians places a batch of 2 to 5.
	/// </summary>
	public int bonusSpawnCivTriggerMin = 2;
	public int bonusSpawnCivTriggerMax = 3;
	
	
	public override void OnObjectiveMissionInit()
	{
	}
	
	public override IEnumerator OnDoObjectives()
	{
		Debug.Log("SingleCivilianWaveMission:OnDoObjectives()");
		
		intro = (LevelIntroBehaviour)FindObjectOfType(typeof(LevelIntroBehaviour));
		intro.enabled = true;
		
		if (this.objectiveTotal <= 0)
		{
			this.objectiveTotal = UnityEngine.Random.Range(this.objectiveRandomMinTotal, this.objectiveRandomMaxTotal);
		}
							
		yield return( StartCoroutine(MissionMain()) );
		
	}
	
	public override bool OnIsCompleted()
	{
		
		return false;
		
	}

	

	public IEnumerator MissionMain()
	{
		HUD.HUDObjectiveProgressBar opb = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_BRAIN, HUD.HUDObjectiveProgressBarType.Zombie,  true);
		opb.setDesc(this.missionProgressDesc);
		
		civilianCount = 0;
		zombieCount = 0;
		bonusCount = 0;
		int lastZombieCount = 0;
		float lastProgressTime = Time.timeSinceLevelLoad;
		int toGoCnt = 0;
		
		while (!debugSkipNextObjective)
		{	
			yield return null;
			
			if (PauseManager.g_GamePaused == true)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}		
			
			yield return WaitForSeconds_halfSec;
			
			
			zombieCount = GameDirector.instance.adjustedZombieCount;
			civilianCount = GameDirector.instance.civilians.Count;
			
			
			opb.setWaveProgress(zombieCount, objectiveTotal);			
			
			if (zombieCount >= objectiveTotal)
			{
				Debug.Log("Objective complete");
				break;
			}else{
			
				
				if (lastZombieCount != zombieCount)
				{	
					lastZombieCount = zombieCount;
					
					// lastProgressTime is set once before the loop, so this check only holds back
					// speech during the loop's first five seconds.
					if ((Time.timeSinceLevelLoad - lastProgressTime) > 5f)
					{
						toGoCnt = (objectiveTotal - zombieCount);
						bool allowSpeech = false;
						
						if (toGoCnt > 5)
						{
							if (UnityEngine.Random.Range(0, 100) >= 75){
								allowSpeech = true;
							}
						}else{
							allowSpeech = true;
						}
						
						if (allowSpeech)
						{
							if (toGoCnt > 1)
							{
								addSnakeHeadProgressSpeech(Localization.t( "ID_MISSION_SINGLEWAVE_TO_GO", Localization.Hash(new object[] { "remaining", toGoCnt}) ));			
							}else if (GameDirector.instance.civilians.Count == 1){
								addSnakeHeadProgressSpeech("ID_MISSION_SINGLEWAVE_LAST_ONE");
							}
							
						}
						
					}
					
				}
			}
		
			zombieCount = GameDirector.instance.adjustedZombieCount;
			civilianCount = GameDirector.instance.civilians.Count;
			
			// Spawning stops once the target is met, and any batch is cut to the remaining count.
			// For example, target 12 at 10 zombies caps a roll of 5 to 2.
			toGoCnt = (this.objectiveTotal - zombieCount);
			
			//spawn more if required
			if (civilianCount < 1 && toGoCnt > 0)
			{
				bonusCount++;
				
				int cnt = 1;
				if (bonusCount > UnityEngine.Random.Range( this.bonusSpawnCivTriggerMin, this.bonusSpawnCivTriggerMax))
				{
					cnt = UnityEngine.Random.Range(this.bonusSpawnCivMin, this.bonusSpawnCivMax);
					bonusCount = 0;
					
				}
				
				//track to-go, spawn no more than reaminaing to-go
				if (cnt > toGoCnt)
				{
					cnt = toGoCnt;
				}
				
				
				if (cnt > 0)
				{
					yield return StartCoroutine(this.m_LevelBuilder.PlaceHumansCo(null, cnt, true));
				}
			
			}
			
		}
		
		debugSkipNextObjective = false;
		
		//tidy up
		opb.close();
		
		yield return new WaitForSeconds(1f);
		
		// The closing line depends on whether any civilians are still left after the one-second
		// pause.
		if (GameDirector.instance.civilians.Count == 0)
		{		
			addSnakeHeadProgressSpeech("ID_MISSION_SINGLEWAVE_GOT_EM_ALL");						
		}else{			
			addSnakeHeadProgressSpeech("ID_MISSION_MISSIONCOMPLETE");
		}
		
		yield return StartCoroutine( WaitOrSkip(2f) );
		
		SkirmishOptions skirmishOptions = new SkirmishOptions();
		skirmishOptions.lastObjectiveTargetCount = objectiveTotal;
		StartCoroutine(OpenExitDoor(skirmishOptions));	
	}
}
