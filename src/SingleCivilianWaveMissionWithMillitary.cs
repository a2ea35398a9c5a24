/*
 * Runs the same zombie-count objective as a civilian wave mission, with timed mine drops added.
 * OnObjectiveMissionInit fills in default mine settings, and OnDoObjectives sets the target and
 * yields to MissionMain. MissionMain first drops an optional batch of mines, then polls, updates
 * progress and speech, and tops up civilians. Civilians placed by top-ups accumulate in
 * mineSpawnCounter, and when it reaches mineDropsObjectiveTrigger a round of mines is dropped. The
 * mission ends with a closing line, a completion confirmation and the exit door.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.core.text;
	
public class SingleCivilianWaveMissionWithMillitary : BaseObjectiveMissionBehaviour
{
	public int objectiveTotal = 0;
	
	private ObjectiveDestructableBehaviour [] objectives;
	
	private LevelIntroBehaviour intro;
	
	/// <summary>
	/// Number of mines dropped once before the main loop; zero skips this drop.
	/// </summary>
	public int  initialMineDrop = 0;
	public int  mineDropTotal = 0;
	public int  mineDropsRounds = 0;
	public int  mineDropsObjectiveTrigger = 0;
	public int  mineDropsPerRound = 0;
	public int civilianCount = 0;
	public int zombieCount = 0;
	public int bonusCount = 0;
	
	public int objectiveRandomMinTotal = 10;
	public int objectiveRandomMaxTotal = 20;
	public int bonusSpawnCivMin = 2;
	public int bonusSpawnCivMax = 6;
	public int bonusSpawnCivTriggerMin = 2;
	public int bonusSpawnCivTriggerMax = 3;
	/// <summary>
	/// Civilians placed since the last mine round; reset to zero each time a round drops.
	/// </summary>
	int mineSpawnCounter = 0;
	
	public override void OnObjectiveMissionInit()
	{
		// Zero means unset, so the defaults become a round every 5 spawned civilians, with 3 mines
		// per round.
		if (this.mineDropsObjectiveTrigger == 0)
		{
			this.mineDropsObjectiveTrigger = 5;
		}
		
		if (this.mineDropsPerRound == 0)
		{
			this.mineDropsPerRound = 3;
		}
		
	}
	
	public override IEnumerator OnDoObjectives()
	{
		Debug.Log("SingleCivilianWaveMissionWithMillitary:OnDoObjectives()");
		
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
	
	
	
	/// <summary>
	/// Spawns the plane prefab, waits four seconds, then places up to amt mines one second apart. A
	/// mine is skipped when getRandomFreePlacePos finds no spot, but its one-second wait still
	/// runs, so a drop of 3 takes about 7 seconds.
	/// </summary>
	public IEnumerator DoMinesDrop(int amt)
	{
		UnityEngine.Object.Instantiate(Resources.Load("prefabs/military/PlaneAnim"));
		yield return new WaitForSeconds(4f);
		
		
		for (int i = 0; i < amt ; i++ )
		{
			Vector3 spawnPos = Vector3.zero;
			if (this.m_LevelBuilder.getRandomFreePlacePos(ref spawnPos, 0.7f, this.m_SpawningMines))
			{
				this.dropMilitaryPrefab("prefabs/military/Mine", spawnPos);
			}
			
			yield return new WaitForSeconds(1f);
		}
		
	}
	
	public IEnumerator MissionMain()
	{
		HUD.HUDObjectiveProgressBar opb = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_BRAIN, HUD.HUDObjectiveProgressBarType.Zombie,  true);
		opb.setDesc("ID_HUD_GUZZLE_ALL_HUMANS");

		
		civilianCount = 0;
		zombieCount = 0;
		bonusCount = 0;
		int lastZombieCount = 0;
		float lastProgressTime = Time.timeSinceLevelLoad;
		// This drop runs before the loop and is awaited, so the first progress check waits for the
		// whole drop to finish.
		if (this.initialMineDrop > 0)
		{
			yield return StartCoroutine(this.DoMinesDrop(this.initialMineDrop));
		}
		
		while (!debugSkipNextObjective)
		{	
			yield return null;
			
			if (PauseManager.g_GamePaused == true)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}		
			
			yield return new WaitForSeconds(0.5f);
			
			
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
					
					// lastProgressTime is never updated, so only the first five seconds of the
					// loop are silenced.
					if ((Time.timeSinceLevelLoad - lastProgressTime) > 5f)
					{						
						int toGoCnt = (objectiveTotal - zombieCount);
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
								addSnakeHeadProgressSpeech(Localization.t("ID_MISSION_SINGLEWAVE_TO_GO", Localization.Hash(new object[] { "remaining", toGoCnt})));			
							}else if (GameDirector.instance.civilians.Count == 1){
								Debug.LogError("LAST ONE ");
								addSnakeHeadProgressSpeech("ID_MISSION_SINGLEWAVE_LAST_ONE");
							}							
						}
						
					}
					
				}
			}
		
			zombieCount = GameDirector.instance.adjustedZombieCount;
			civilianCount = GameDirector.instance.civilians.Count;
			
			// Spawning stops once the target is met, and each batch is capped at the remaining
			// count.
			int remainingCnt = (this.objectiveTotal - zombieCount);
			
			//spawn more if required
			if (civilianCount < 1 && remainingCnt > 0)
			{
				bonusCount++;
				
				
				int cnt = 1;
				if (bonusCount > UnityEngine.Random.Range( this.bonusSpawnCivTriggerMin,this.bonusSpawnCivTriggerMax))
				{
					cnt = UnityEngine.Random.Range(this.bonusSpawnCivMin, this.bonusSpawnCivMax);
					bonusCount = 0;
				}
				
				//track to-go, spawn no more than reaminaing to-go
				if (cnt > remainingCnt)
				{
					cnt = remainingCnt;
				}
				
				
				if (cnt > 0)
				{
					yield return StartCoroutine(this.m_LevelBuilder.PlaceHumansCo(null, cnt, true));
					// Only civilians actually placed count toward the next mine round. With the
					// defaults, batches of 2 and 4 reach 6, which triggers a round of 3 mines.
					mineSpawnCounter+=cnt;
				}
			}
			
			if (this.mineSpawnCounter >= this.mineDropsObjectiveTrigger)
			{
				mineSpawnCounter = 0;
				// The drop is awaited inside the loop, so progress, speech and spawning pause
				// until it finishes.
				yield return StartCoroutine(this.DoMinesDrop(this.mineDropsPerRound));
			}
			
		}
		
		debugSkipNextObjective = false;
		//tidy up
		opb.close();
		
		yield return new WaitForSeconds(1f);
		
		if (GameDirector.instance.civilians.Count == 0)
		{		
			addSnakeHeadProgressSpeech("ID_MISSION_SINGLEWAVE_GOT_EM_ALL");						
		}else{			
			addSnakeHeadProgressSpeech("ID_MISSION_MISSIONCOMPLETE");
		}
		
		// Adds the mission-complete confirmation after the closing line, before the exit door
		// opens.
		addMissionCompleteConfirmation("ID_MISSION_MISSIONCOMPLETE");
		
		
		yield return StartCoroutine( WaitOrSkip(2f) );
		
		SkirmishOptions skirmishOptions = new SkirmishOptions();
		skirmishOptions.lastObjectiveTargetCount = objectiveTotal;
		StartCoroutine(OpenExitDoor(skirmishOptions));
	}
}
