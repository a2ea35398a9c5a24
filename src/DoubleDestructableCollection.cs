/*
 * Runs a mission as a chain of coroutines: an optional pickup-collection phase, then up to two
 * destructible-objective phases driven by objective1 and objective2, and finally completion and
 * the exit door. OnMissionStart chooses the first phase. DoCollectionMission polls the HUD's
 * pickup list until its target is met, then hands over to DoObjectiveMission. Each objective phase
 * waits for the zombie count to reach a target, then unlocks its destructible objects one at a
 * time, optionally waits for every remaining civilian to be gone, and restarts itself for
 * objective2 before DoCompletion runs. currentObjective is the config that every phase and
 * getTargetObjective read, so it must point at the right ObjectiveConfig before each coroutine
 * starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.core.text;
using UnityEngine;
				
public class DoubleDestructableCollection : BaseObjectiveMissionBehaviour
{
	// Collections
	public string[] collectPickupNames;
	/// <summary>
	/// When this holds a value other than the default selector, it is registered as an active
	/// selector for the mission's duration. If collectPickupNames is empty, it also supplies the
	/// pickup names to count.
	/// </summary>
	public string collectPickupSelector = "" ;
	/// <summary>
	/// Zero means a random total is picked at start; a negative value skips the collection phase
	/// entirely.
	/// </summary>
	public int collectTargetTotal;
	/// <summary>
	/// Random.Range(int, int) excludes its maximum, so these defaults give a total of 10 to 14
	/// pickups.
	/// </summary>
	public int collectRandomMinTotal = 10;
	public int collectRandomMaxTotal = 15;
	public string collectProgressIcon = "";
	public string collectProgressDesc = "ID_MISSION_DEFAULT_COLLECT_ALL_ITEMS";

	/// <summary>
	/// objective1 drives the first destructible phase and also supplies the bonus-spawn settings
	/// used during collection; objective2 drives the second phase, which is reached when
	/// DoObjectiveMission finishes with objectiveId 0.
	/// </summary>
	public ObjectiveConfig objective1;
	public ObjectiveConfig objective2;
	
	// runtime
	public int pickupsCollected;
	/// <summary>
	/// Passed to each PlaceHumansCo call during collection and cleared after it, so entries never
	/// carry over from one call to the next.
	/// </summary>
	private List<CivilianNPC> civiliansSpawned = new List<CivilianNPC>();
	public int civilianCount;
	private ObjectiveConfig currentObjective;
	/// <summary>
	/// Mirrors the clamped civilian count on each objective tick; it stays -1 until an objective
	/// loop runs.
	/// </summary>
	public int debugCivTotal = -1;
	
	public override void OnMissionStart()
	{
		Debug.Log("objective1=" + objective1);
		
		//collect
		if (!String.IsNullOrEmpty(collectPickupSelector) && collectPickupSelector != GameConstants.DEFAULT_PICKUP_SELECTOR)
		{	
			MissionManagerBehaviour.instance.activePickupSelectors.Add(collectPickupSelector);
			if (collectPickupNames == null || collectPickupNames.Length == 0)
			{
				PickupSpawnRandChanceVO randSelector = StoreService.instance.getRandPickupSelector(collectPickupSelector);
				if (randSelector != null)
				{
					collectPickupNames = randSelector.pickupIDs;
				}
			}
		}
		
		//total
		if (collectTargetTotal == 0)
		{	
			collectTargetTotal = UnityEngine.Random.Range(collectRandomMinTotal, collectRandomMaxTotal);
		}
		
		// Both branches set objective1; the only difference is whether the collection phase runs
		// first.
		if (collectTargetTotal > 0)
		{
			currentObjective = objective1;
			StartCoroutine(DoCollectionMission());
		}else{
			currentObjective = objective1;
			StartCoroutine( DoObjectiveMission(0) );
		}
	}
	

	public override void OnMissionCompleted()
	{
		
		base.OnMissionCompleted();
		
		if (!String.IsNullOrEmpty(collectPickupSelector) && collectPickupSelector != GameConstants.DEFAULT_PICKUP_SELECTOR)
		{	
			MissionManagerBehaviour.instance.activePickupSelectors.Remove(collectPickupSelector);
		}
	}
	
	IEnumerator DoCollectionMission()
	{
		HUD.HUDObjectiveProgressBar opb = HUD.instance.addObjectiveProgressBar(collectProgressIcon, HUD.HUDObjectiveProgressBarType.Zombie,  true);
		opb.setDesc(collectProgressDesc);

		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NEW_1);
		
		int bonusCount = 0;
		
		// Each pass waits one frame, then through any pause, then half a second, so progress is
		// checked about twice per second of play.
		while (true)
		{		
			yield return null;
			
			if (PauseManager.g_GamePaused == true)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}		
			yield return new WaitForSeconds(0.5f);
			
			List<string> pickupItemNamesCollected = HUD.instance.m_PickupsCollected;
						
			//vg objective progress
			pickupsCollected = 0;
			// The count is rebuilt from scratch on every tick. With collected [a, b, a, c] and
			// names [a, c] it becomes 3, because each duplicate counts again.
			for (int i = 0; i < pickupItemNamesCollected.Count; i++){
				if (Array.IndexOf(collectPickupNames, pickupItemNamesCollected[i] ) != -1)
				{
					pickupsCollected++;
				}
			}
			
			opb.setWaveProgress(pickupsCollected, collectTargetTotal);			
			if (this.pickupsCollected >= this.collectTargetTotal)
			{
				break;
			}
			
						
			// This is the raw civilian count, without the exclusion the objective phase applies.
			civilianCount = GameDirector.instance.civilians.Count;

			//spawn more if required
			if (civilianCount < 1)
			{
				// Each tick with no civilians adds one. Once the counter beats a fresh random
				// threshold from objective1's trigger range, a batch from its spawn range is
				// placed and the counter resets; otherwise a single civilian is placed.
				bonusCount++;
				
				int cnt = 1;
				if (bonusCount > UnityEngine.Random.Range( this.currentObjective.bonusSpawnCivTriggerMin, this.currentObjective.bonusSpawnCivTriggerMax))
				{
					cnt = UnityEngine.Random.Range(this.currentObjective.bonusSpawnCivMin, this.currentObjective.bonusSpawnCivMax);
					bonusCount = 0;
					
				}
				
				// A random batch size of zero skips spawning for that tick.
				if (cnt > 0)
				{
					yield return StartCoroutine(this.m_LevelBuilder.PlaceHumansCo(this.civiliansSpawned, cnt, true));
					
					this.civiliansSpawned.Clear();
				}
				
			
			}
		}
		
		opb.close();
		
		// currentObjective is still objective1 here, so the objective phase follows only if
		// objective1 already has a positive target. Otherwise the mission completes straight after
		// collection.
		if (this.currentObjective.objectiveTargetTotal > 0)
		{
			currentObjective = objective1;
			StartCoroutine( DoObjectiveMission(0) );
		}else{
			DoCompletion();
		}		
	}
	
	/// <summary>
	/// Returns the destructible for the given index: by GameObject name from objectiveGameObjects
	/// when that list has entries, otherwise the first ObjectiveDestructableBehaviour found in the
	/// scene, ignoring index. It also fills a blank progress icon or description on
	/// currentObjective from the object's HUD fields, so later reads of those settings see the
	/// object's values.
	/// </summary>
	public ObjectiveDestructableBehaviour getTargetObjective(int index)
	{
		ObjectiveDestructableBehaviour currentObjectiveDestructable = null;
		if (this.currentObjective.objectiveGameObjects != null && this.currentObjective.objectiveGameObjects.Length > 0)
		{
			currentObjectiveDestructable = GameObject.Find(this.currentObjective.objectiveGameObjects[index]).GetComponent<ObjectiveDestructableBehaviour>();
		}else{
			currentObjectiveDestructable = (ObjectiveDestructableBehaviour)FindObjectOfType(typeof(ObjectiveDestructableBehaviour));
		}
		
		if (String.IsNullOrEmpty(currentObjective.objectiveProgressIcon))
		{
			if (!String.IsNullOrEmpty(currentObjectiveDestructable.hudIcon))
			{
				currentObjective.objectiveProgressIcon = currentObjectiveDestructable.hudIcon;
			}
		}
		
		if (String.IsNullOrEmpty(currentObjective.objectiveProgressDesc))
		{
			if (!String.IsNullOrEmpty(currentObjectiveDestructable.hudObjectiveProgressDesc))
			{
				currentObjective.objectiveProgressDesc = currentObjectiveDestructable.hudObjectiveProgressDesc;
			}
		}
		
		return currentObjectiveDestructable;
	}
	
	/// <summary>
	/// objectiveId selects what follows: 0 chains into objective2, and any other value ends the
	/// mission.
	/// </summary>
	IEnumerator DoObjectiveMission(int objectiveId = 0)
	{
		Debug.Log("DoObjectiveMission " + objectiveId + " --------------------------");
		
		OffScreenIndicator ofscreenIndicator = null;
		
		//calc total
		if (this.currentObjective.objectiveTargetTotal == 0)
		{
			// Only an exact zero is randomised, within [min, max).
			this.currentObjective.objectiveTargetTotal = UnityEngine.Random.Range(this.currentObjective.objectiveRandomMinTotal, this.currentObjective.objectiveRandomMaxTotal);
		}
		
		yield return StartCoroutine( WaitOrSkip(2f) );
		
		// Fetched now so the first object can be unlocked the moment the zombie target is met.
		ObjectiveDestructableBehaviour currentObjectiveDestructable = getTargetObjective(0);
		
		HUD.HUDObjectiveProgressBar opb = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_BRAIN, HUD.HUDObjectiveProgressBarType.Zombie,  true);
		opb.setDesc("ID_MISSION_SINGLEDESTRUCTCOLLECT_GUZZLE_ALL_HUMANS");
		

		if (GameConfigVO.instance.enableProgressObjectiveHint)
		{
			HUD.instance.showObjectiveItemGoalHintStr("ID_MISSION_SINGLEDESTRUCTCOLLECT_GUZZLE_ALL_HUMANS");		
		}

		int bonusCount = 0;
		int spawnCount = 0;
		int zombieCount = 0;
		int lastZombieCount = 0;
		float lastProgressTime = Time.timeSinceLevelLoad;
		int toGoCnt = 0;
		
		// Civilians flagged excludeFromCivCount are counted once, before the loop, and are not
		// rechecked later. The subtraction below is clamped at zero.
		int excludeCount = 0;
		for (int i=0; i < GameDirector.instance.civilians.Count;i++)
		{
			if (GameDirector.instance.civilians[i].excludeFromCivCount)
			{
				excludeCount++;
			}
		}
		
		GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NEW_1);
		
		if (currentObjective.objectiveTargetTotal > 0)
		{
			while (!debugSkipNextObjective)
			{			
				yield return null;
				
				if (PauseManager.g_GamePaused == true)
				{
					yield return StartCoroutine(PauseManager.waitPaused());
				}		
				
				yield return new WaitForSeconds(0.5f);
				
				
				zombieCount = GameDirector.instance.adjustedZombieCount;
				int civTotal = GameDirector.instance.civilians.Count - excludeCount;
				if (civTotal < 0) civTotal = 0;
				debugCivTotal = civTotal;
				
				//spawn more if required
				if (civTotal < 1)
				{
					bonusCount++;
					// Same bonus rule as in collection, except that only batch spawns add to
					// spawnCount; the single spawns in the else branch do not.
					if (bonusCount > UnityEngine.Random.Range( this.currentObjective.bonusSpawnCivTriggerMin, this.currentObjective.bonusSpawnCivTriggerMax))
					{
						int cnt = UnityEngine.Random.Range(this.currentObjective.bonusSpawnCivMin, this.currentObjective.bonusSpawnCivMax);
						spawnCount += cnt;
						
						yield return StartCoroutine(this.m_LevelBuilder.PlaceHumansCo(null, cnt, true));
						
						bonusCount = 0;
					}else{
					
						int cnt = 1;
						
						yield return StartCoroutine(this.m_LevelBuilder.PlaceHumansCo(null, cnt, true));
					}
				}
				
				// Counts are re-read after spawning so the completion check sees the newly placed
				// civilians.
				zombieCount = GameDirector.instance.adjustedZombieCount;
				civTotal = GameDirector.instance.civilians.Count - excludeCount;
				if (civTotal < 0) civTotal = 0;
				debugCivTotal = civTotal;
				
				opb.setWaveProgress(zombieCount, this.currentObjective.objectiveTargetTotal);				
				// The phase ends when the zombie count reaches the target, or when no civilians
				// remain and batch spawns alone have met it. For example, target 10 with
				// spawnCount 11 and no civilians left ends the phase even at 7 zombies.
				if (zombieCount >= this.currentObjective.objectiveTargetTotal ||  (civTotal == 0 && spawnCount >= this.currentObjective.objectiveTargetTotal) )
				{					
					Debug.Log("Civ Objective target reached");
					
					
					//not always guaranteed to be availble on objects one by one
					currentObjectiveDestructable.isObjectiveAvailable  = true;
					currentObjectiveDestructable.setActiveObjective(true);
					currentObjectiveDestructable.setActiveRotationTwitch();
					
					if (currentObjective.objectiveBarks != null && currentObjective.objectiveBarks.Length > 0)
					{
						currentObjectiveDestructable.setRandomBarks(currentObjective.objectiveBarks);
					}else if (currentObjectiveDestructable.barks != null && currentObjectiveDestructable.barks.Length > 0){
						currentObjectiveDestructable.setRandomBarks(currentObjectiveDestructable.barks);
					}
					break;
				}else{
				
					// Speech fires only on ticks where the zombie count changed and more than five
					// seconds have passed since lastProgressTime, which is set once before the
					// loop.
					if (lastZombieCount != zombieCount)
					{	
						if ((Time.timeSinceLevelLoad - lastProgressTime) > 5f)
						{
							toGoCnt = (this.currentObjective.objectiveTargetTotal - zombieCount);
							bool allowSpeech = false;
							
							// With more than five to go, Range(0,100) >= 75 gives a 25% chance of
							// speech. Five or fewer always speaks, using the last-one line when
							// one or fewer remain.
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
									addSnakeHeadProgressSpeech(Localization.t( "ID_MISSION_SINGLEDESTRUCTCOLLECT_TO_GO", Localization.Hash(new object[] { "remaining", toGoCnt}) ));			
								}else{
									addSnakeHeadProgressSpeech("ID_MISSION_SINGLEDESTRUCTCOLLECT_LAST_ONE");
								}
								
							}
						}
						
						lastZombieCount = zombieCount;
					}
				}
			}
			
			// Clears the debug skip so the next wait loop does not end at once.
			debugSkipNextObjective = false;
		}
		
		
		//loop through all objective items
		for (int i=0; i < this.currentObjective.objectiveGameObjects.Length; i++)
		{		
			// Each listed object is unlocked, tracked and awaited in order. Index 0 was already
			// unlocked when the target was met, so the first pass reapplies the same setup to it.
			currentObjectiveDestructable = getTargetObjective(i);
		
			
			Debug.Log("NEXT currentObjectiveDestructable=" + currentObjectiveDestructable.name );
			
			
			//not always guaranteed to be availble on objects one by one
			currentObjectiveDestructable.isObjectiveAvailable  = true;
			currentObjectiveDestructable.setActiveObjective(true);
			currentObjectiveDestructable.setActiveRotationTwitch();
			
			if (this.currentObjective.objectiveBarks != null && this.currentObjective.objectiveBarks.Length > 0)
			{
				currentObjectiveDestructable.setRandomBarks(this.currentObjective.objectiveBarks);
			}else if (currentObjectiveDestructable.barks != null && currentObjectiveDestructable.barks.Length > 0){
				currentObjectiveDestructable.setRandomBarks(currentObjectiveDestructable.barks);
			}
			
			
			// The zombie-count bar is closed and replaced with one showing this object's own icon
			// and description.
			if (opb != null)
			{
				opb.close();
			}
			
			Debug.Log("currentObjective.objectiveProgressIcon =" + currentObjectiveDestructable.hudIcon );
				opb = HUD.instance.addObjectiveProgressBar(currentObjectiveDestructable.hudIcon, HUD.HUDObjectiveProgressBarType.Zombie,  true);
				opb.setDesc(currentObjectiveDestructable.hudObjectiveProgressDesc);
			
			GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NEW_1);
			
			ofscreenIndicator = addActivateIndicator(currentObjectiveDestructable);
			
			// Waits until the object reports completed, showing attackCount against
			// requiredAttacks; debugSkipNextObjective also ends the wait early.
			while (!debugSkipNextObjective)
			{			
				yield return new WaitForSeconds(0.5f);
				
				opb.setWaveProgress(currentObjectiveDestructable.attackCount, currentObjectiveDestructable.requiredAttacks);				
				
				if (currentObjectiveDestructable.completed)
				{
					break;
				}
			}
			
			debugSkipNextObjective = false;
			ofscreenIndicator.destroyIndicator();
			
		}
		
		
		//tidy up
		HUD.instance.setModeOverlay(null);
		
		
		//final kill all reamining
		if (currentObjective.killAllCiviliansAtEnd)
		{
			
			opb = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_BRAIN, HUD.HUDObjectiveProgressBarType.Zombie,  true);
			opb.setDesc("ID_MISSION_SINGLEDESTRUCTCOLLECT_GUZZLE_REMAINING_HUMANS");	
			
			if (GameConfigVO.instance.enableProgressObjectiveHint)
			{
				HUD.instance.showObjectiveItemGoalHintStr("ID_MISSION_SINGLEDESTRUCTCOLLECT_GUZZLE_ALL_HUMANS");		
			}
			
			// Snapshot of the civilians left. The bar then shows the current count against it, so
			// it runs down towards zero.
			int remainTarget = GameDirector.instance.civilians.Count;
			while (true)
			{
				yield return null;
				
				if (PauseManager.g_GamePaused == true)
				{
					yield return StartCoroutine(PauseManager.waitPaused());
				}		
				
				yield return new WaitForSeconds(0.5f);
				
				int civTotal = GameDirector.instance.civilians.Count ;
				
				opb.setWaveProgress(civTotal, remainTarget);
				
				if (civTotal <= 0 || debugSkipNextObjective)
				{
					HUD.instance.addGenericConfirmText("ID_MISSION_SINGLEDESTRUCTCOLLECT_LEVEL_COMPLETE", Color.green);
					break;
				}else{
					// Repeats at most every ten seconds while one civilian remains, timed from the
					// last progress speech.
					if (civTotal <= 1 && getlastProgressSpeechTimeSince() > 10f)
					{
						HUD.instance.addGenericConfirmText("ID_MISSION_SINGLEDESTRUCTCOLLECT_LAST_SURVIOUR", Color.yellow);
						addSnakeHeadProgressSpeech("ID_MISSION_SINGLEDESTRUCTCOLLECT_LAST_SURVIOUR");			
					}
				}
			}
						
			opb.close();
			
		}
		
		
		// Starts a fresh coroutine instead of yielding to it, so this run ends here. The
		// objective2 run arrives with objectiveId 1 and so reaches DoCompletion.
		objectiveId++;
		
		if (objectiveId == 1){
			currentObjective = objective2;
			StartCoroutine( DoObjectiveMission(objectiveId) );
		}else{
			DoCompletion();
		}
	
	}
	
	/// <summary>
	/// Plays the closing speech and confirmation, then opens the exit door, passing the current
	/// config's objectiveTargetTotal as lastObjectiveTargetCount.
	/// </summary>
	private void DoCompletion()
	{
		addSnakeHeadProgressSpeech("ID_MISSION_SUPERMARKET_GOT_EM_ALL");
		addMissionCompleteConfirmation("ID_MISSION_MISSIONCOMPLETE");
		SkirmishOptions skirmishOptions = new SkirmishOptions();
		skirmishOptions.lastObjectiveTargetCount = this.currentObjective.objectiveTargetTotal;
		StartCoroutine(OpenExitDoor(skirmishOptions));
	}
}
