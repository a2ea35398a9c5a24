using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.core.text;

/// <summary>
/// Destructable objective from previous levelp
/// </summary>
public class SingleDestructableCollection : BaseObjectiveMissionBehaviour
{
	/// <summary>
	/// Pickup item names for mission - pickup total
	/// </summary>
	public string[] collectPickupNames;
	/// <summary>
	/// Target goal of pickup names
	/// </summary>
	public int collectTargetTotal;
	/// <summary>
	/// Levelbased selector for collectable pickups - inherited from previous level
	/// </summary>
	public string collectPickupSelector = string.Empty;
	/// <summary>
	///  Randomized min total of collection goal
	/// </summary>
	public int collectRandomMinTotal = 10;
	/// <summary>
	///  Randomized max total of collection goal
	/// </summary>
	public int collectRandomMaxTotal = 15;
	/// <summary>
	/// Progress bar icon used for collection mission
	/// </summary>
	public string collectProgressIcon = string.Empty;
	/// <summary>
	/// Description for progress bar
	/// </summary>
	public string collectProgressDesc = "ID_MISSION_DEFAULT_COLLECT_ALL_ITEMS";

	/// <summary>
	///  Min bonus spawn civ total to stop spawning too many civilians
	/// </summary>
	public int bonusSpawnCivMin = 2;
	/// <summary>
	///  Max bonus spawn civ total to stop spawning too many civilians
	/// </summary>
	public int bonusSpawnCivMax = 6;

	/// <summary>
	/// Time trigger amount for bonus spawn civs. If the player takes too long then spawn some more civilians
	/// </summary>
	public int bonusSpawnCivTriggerMin = 2;
	/// <summary>
	/// Time trigger amount for bonus spawn civs. If the player takes too long then spawn some more civilians
	/// </summary>
	public int bonusSpawnCivTriggerMax = 3;

	/// <summary>
	/// Destructable target object goal to acquire - randomized value between min/max below
	/// </summary>
	public int objectiveTargetTotal;
	/// <summary>
	/// Randomized min total of the objective goal
	/// </summary>
	public int objectiveRandomMinTotal = 10;
	/// <summary>
	/// Randomized max total of the objective goal
	/// </summary>
	public int objectiveRandomMaxTotal = 15;
	/// <summary>
	/// Zombie barks when at the target to encourage the player to complete the mission
	/// </summary>
	public string[] objectiveBarks;
	/// <summary>
	/// Item name to match the target to gobble up
	/// </summary>
	public string[] objectiveGameObjects;
	/// <summary>
	/// Hud progress bar icon for mission progression
	/// </summary>
	public string objectiveProgressIcon = string.Empty;
	/// <summary>
	/// Hud progress bar desc for mission progression
	/// </summary>
	public string objectiveProgressDesc = string.Empty;

	public int civilianCount;
	public int pickupsCollected;

	private List<CivilianNPC> civiliansSpawned = new List<CivilianNPC>();

	/// <summary>
	/// Runs the collection stage when collectTargetTotal ends up above zero, otherwise goes
	/// straight to the objective stage.
	/// </summary>
	public override void OnMissionStart()
	{
		// add level pickup to mission target
		if (!string.IsNullOrEmpty(collectPickupSelector) && collectPickupSelector != GameConstants.DEFAULT_PICKUP_SELECTOR)
		{
			// The selector is registered here and removed in OnMissionCompleted under the same
			// guard, so the two conditions must stay identical.
			MissionManagerBehaviour.instance.activePickupSelectors.Add(collectPickupSelector);
			// allow pickup ids from stored pickup selector or the starter configured
			if (collectPickupNames == null || collectPickupNames.Length == 0)
			{
				// Pickup ids come from the store only when none are set in the inspector;
				// configured names always win.
				PickupSpawnRandChanceVO collectItems = StoreService.instance.getRandPickupSelector(collectPickupSelector);
				if (collectItems != null)
				{
					collectPickupNames = collectItems.pickupIDs;
				}
			}
		}

		// randomize target collectables
		if (collectTargetTotal == 0)
		{
			// Zero means randomize. The int overload of Random.Range excludes the max, so 10 and
			// 15 give 10 to 14. A negative value is kept, and the collection stage is then
			// skipped.
			collectTargetTotal = Random.Range(collectRandomMinTotal, collectRandomMaxTotal);
		}

		// randomize target objective count
		if(objectiveTargetTotal == 0)
		{
			objectiveTargetTotal = Random.Range(objectiveRandomMinTotal, objectiveRandomMaxTotal);
		}

		// skip pickup mission if no requirements
		if(collectTargetTotal > 0)
		{
			// A zero or negative collection target skips the collection stage entirely.
			StartCoroutine(DoCollectionMission());
		}
		else
		{
			StartCoroutine(DoObjectiveMission());
		}
	}


	public override void OnMissionCompleted()
	{
		// The base handler runs before the selector is removed.
		base.OnMissionCompleted();
		// remove level pickup from mission target
		if (!string.IsNullOrEmpty(collectPickupSelector) && collectPickupSelector != GameConstants.DEFAULT_PICKUP_SELECTOR)
		{
			MissionManagerBehaviour.instance.activePickupSelectors.Remove(collectPickupSelector);
		}
	}

	// Do pickup collection part of the mission
	private IEnumerator DoCollectionMission()
	{
		HUD.HUDObjectiveProgressBar progressBar = HUD.instance.addObjectiveProgressBar(collectProgressIcon, HUD.HUDObjectiveProgressBarType.Zombie);
		progressBar.setDesc(collectProgressDesc);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NEW_1);

		// show progress hint
		if(GameConfigVO.instance.enableProgressObjectiveHint)
		{
			HUD.instance.showObjectiveItemProgressHint(collectTargetTotal, collectProgressIcon);
		}

		// Counts ticks with no civilians since the last bonus batch; ticks with civilians present
		// do not reset it.
		int bonusCount = 0;
		while (true)
		{
			// One frame, then any pause, then half a second, so each tick takes about 0.5s of
			// unpaused time.
			yield return null;
			if (PauseManager.g_GamePaused)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(0.5f);

			// Check how many pickups have been collected
			List<string> pickupItemNamesCollected = HUD.instance.m_PickupsCollected;

			// Recounted from the whole collected list each tick, so every collected copy of a
			// listed name counts once.
			pickupsCollected = 0;
			for (int i = 0; i < pickupItemNamesCollected.Count; i++)
			{

				// collectPickupNames must be non-null here; Array.IndexOf throws on a null array.
				int index = System.Array.IndexOf(collectPickupNames, pickupItemNamesCollected[i]);
				if (index != -1)
				{
					pickupsCollected++;
				}
			}
			
			// update progress
			progressBar.setWaveProgress(pickupsCollected, collectTargetTotal, 1f, false);

			// Check if we have enough collectables
			if (pickupsCollected >= collectTargetTotal)
			{
				break;
			}

			civilianCount = GameDirector.instance.civilians.Count;


			// With no civilians left, one human is spawned per tick. A larger batch comes once
			// bonusCount passes a fresh roll; with trigger 2 and 3 the roll is always 2, so the
			// batch lands on the third empty tick, sized 2 to 5.
			if (civilianCount < 1)
			{
				bonusCount = bonusCount + 1;
				int spawnCiv = 1;
				if (bonusCount > Random.Range(bonusSpawnCivTriggerMin, bonusSpawnCivTriggerMax))
				{
					// spawn some civilians
					spawnCiv = Random.Range(bonusSpawnCivMin, bonusSpawnCivMax);
					bonusCount = 0;
				}
				if(spawnCiv > 0)
				{
					// PlaceHumansCo fills civiliansSpawned, and the list is emptied right after
					// because only the spawn itself matters here.
					yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(civiliansSpawned, spawnCiv, true, true));
					// clear temp references
					civiliansSpawned.Clear();
				}

			}
		}

		// close progress bar
		progressBar.close();

		// next mission criteria
		if(objectiveTargetTotal > 0)
		{
			StartCoroutine(DoObjectiveMission(null));
		}
		else
		{
			DoCompletion();
		}
	}

	/// <summary>
	/// Get the mission target - randomize if set otherwise find first object
	/// </summary>
	/// <returns></returns>
	public ObjectiveDestructableBehaviour getTargetObjective()
	{
		ObjectiveDestructableBehaviour currentObjective = null; ;
		if (objectiveGameObjects != null && objectiveGameObjects.Length > 0)
		{
			// Only the first configured name is used. GameObject.Find returns null when no active
			// object has that name.
			currentObjective = GameObject.Find(objectiveGameObjects[0]).GetComponent<ObjectiveDestructableBehaviour>();
		}
		else
		{
			currentObjective = (ObjectiveDestructableBehaviour)FindObjectOfType(typeof(ObjectiveDestructableBehaviour));
		}

		// get progress info from the objective if its not overwritten
		if (string.IsNullOrEmpty(objectiveProgressIcon) && !string.IsNullOrEmpty(currentObjective.hudIcon))
		{
			objectiveProgressIcon = currentObjective.hudIcon;
		}
		if (string.IsNullOrEmpty(objectiveProgressDesc) && !string.IsNullOrEmpty(currentObjective.hudObjectiveProgressDesc))
		{
			objectiveProgressDesc = currentObjective.hudObjectiveProgressDesc;
		}
		return currentObjective;
	}

	private IEnumerator DoObjectiveMission(IEnumerator nextMission = null)
	{
		// Short pause before the objective stage, which WaitOrSkip may cut short.
		yield return StartCoroutine(WaitOrSkip(2f));
		// set up objectives
		ObjectiveDestructableBehaviour currentObjective = getTargetObjective();

		// set up zombie progess colleting civilians
		HUD.HUDObjectiveProgressBar progressBar = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_BRAIN, HUD.HUDObjectiveProgressBarType.Zombie);
		progressBar.setDesc("ID_MISSION_SINGLEDESTRUCTCOLLECT_GUZZLE_ALL_HUMANS");
		int bonusCount = 0;
		int spawnCount = 0;
		int zombieCount = 0;
		// Starts at 0, so the first tick with any zombies can trigger speech.
		int lastZombieCount = 0;
		// Set once here, so the speech gate measures time since the stage began.
		float lastProgressTime = Time.timeSinceLevelLoad;
		GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NEW_1);
		while (!debugSkipNextObjective)
		{
			yield return null;
			if(PauseManager.g_GamePaused)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(0.5f);

			// check if we have targets to guzzle - spawn realtime civilians if needed
			if (GameDirector.instance.civilians.Count < 1)
			{
				// Only bonus batches add to spawnCount; single top-up spawns do not.
				bonusCount = bonusCount + 1;
				if (bonusCount > Random.Range(bonusSpawnCivTriggerMin, bonusSpawnCivTriggerMax))
				{
					int spawnCiv = Random.Range(bonusSpawnCivMin, bonusSpawnCivMax);
					spawnCount = spawnCount + spawnCiv;
					// spawn some civilians
					yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(null, spawnCiv, true, true));
					bonusCount = 0;
				}
				else
				{
					int spawnCiv = 1;
					yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(null, spawnCiv, true, true));

				}

			}

			// update progress
			zombieCount = GameDirector.instance.adjustedZombieCount;
			int civTotal = GameDirector.instance.civilians.Count;


			progressBar.setWaveProgress(zombieCount, objectiveTargetTotal, 1f, false);


			// Done when the zombie target is met. It is also done when no humans remain and bonus
			// batches alone have spawned at least the target, so the player cannot be left with
			// nothing to convert.
			if (zombieCount >= objectiveTargetTotal || ((civTotal == 0) && (spawnCount >= objectiveTargetTotal)))
			{
				// allow objective to be used
				Debug.Log("Objective complete");
				currentObjective.isObjectiveAvailable = true;
				currentObjective.setActiveObjective(true);
				currentObjective.setActiveRotationTwitch();

				// zomie barks are set initially
				if(objectiveBarks != null && objectiveBarks.Length > 0)
				{
					currentObjective.setRandomBarks(objectiveBarks);
				}else if(currentObjective.barks != null && currentObjective.barks.Length > 0)
				{
					currentObjective.setRandomBarks(currentObjective.barks);
				}
				break;
			}
			else if ((lastZombieCount != zombieCount) && (Time.timeSinceLevelLoad - lastProgressTime > 5f))
			{
				// Example: target 12 with 5 zombies gives 7 to go, so speech has a 25% chance;
				// with 5 or fewer to go it is always allowed.
				int toGoCnt = objectiveTargetTotal - zombieCount;
				bool allowSpeech = false;
				// allow speech based on current total left ie if few left we alway check
				if (toGoCnt > 5)
				{
					// Values run 0 to 99, so 75 or above is 25 of 100.
					int randP = Random.Range(0, 100);
					if (randP >= 75)
					{
						allowSpeech = true;
					}
				}
				else
				{
					allowSpeech = true;
				}

				if (allowSpeech)
				{
					if (toGoCnt > 1)
					{
						string comment = Localization.t("ID_MISSION_SINGLEDESTRUCTCOLLECT_TO_GO", Localization.Hash(new object[]
					{
						"remaining",
						toGoCnt
					}));
						addSnakeHeadProgressSpeech(comment);
					}
					else
					{
						addSnakeHeadProgressSpeech("ID_MISSION_SINGLEDESTRUCTCOLLECT_LAST_ONE");
					}

				}
			}
			// Speech fires only on ticks where the zombie count changed.
			lastZombieCount = zombieCount;

		}


		// skip closing btn used  - skip the mission
		debugSkipNextObjective = false;

		// mission to destroy target
		// set up objective progress bar
		progressBar = HUD.instance.addObjectiveProgressBar(objectiveProgressIcon, HUD.HUDObjectiveProgressBarType.Zombie);
		progressBar.setDesc(objectiveProgressDesc);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NEW_1);
		// Destroyed once the destroy stage ends.
		OffScreenIndicator ofscreenIndicator = addActivateIndicator(currentObjective);
		while (!debugSkipNextObjective)
		{
			yield return new WaitForSeconds(0.5f);

			// update progress
			progressBar.setWaveProgress(currentObjective.attackCount, currentObjective.requiredAttacks, 1f, false);

			// update hud
			if (currentObjective.completed)
			{
				break;
			}
		}


		// skip closing btn used  - skip the mission
		debugSkipNextObjective = false;
		// Clears the mode overlay once the target is destroyed.
		HUD.instance.setModeOverlay(null, 0f);
		ofscreenIndicator.destroyIndicator();

		// guzzle the remaining humans for completion
		progressBar = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_BRAIN, HUD.HUDObjectiveProgressBarType.Zombie);
		progressBar.setDesc("ID_MISSION_SINGLEDESTRUCTCOLLECT_GUZZLE_REMAINING_HUMANS");
		// Fixed at stage start. Example: 12 zombies and 4 humans give 16; later spawns do not
		// raise it.
		int remainTarget = GameDirector.instance.adjustedZombieCount + GameDirector.instance.civilians.Count;
		do
		{
			yield return null;
			if(PauseManager.g_GamePaused)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(0.5f);

			// update progress
			int civTotal = GameDirector.instance.civilians.Count;


			progressBar.setWaveProgress(GameDirector.instance.adjustedZombieCount, remainTarget, 1f, false);

			// Ends when no humans remain or the skip flag is set.
			if (civTotal <= 0 || debugSkipNextObjective)
			{
				// add complete btn
				HUD.instance.addGenericConfirmText("ID_MISSION_SINGLEDESTRUCTCOLLECT_LEVEL_COMPLETE", Color.green);
				break;
			}else if(civTotal <= 1)
			{
				// Repeats the last-survivor hint at most once per 10s since the last progress
				// speech.
				if (getlastProgressSpeechTimeSince() > 10f)
				{
					HUD.instance.addGenericConfirmText("ID_MISSION_SINGLEDESTRUCTCOLLECT_LAST_SURVIOUR", Color.yellow);
					addSnakeHeadProgressSpeech("ID_MISSION_SINGLEDESTRUCTCOLLECT_LAST_SURVIOUR");
				}
				
			}
		} while (true);


		// close progress bar
		progressBar.close();



		// next mission
		DoCompletion();

	}

	// mission completion 
	private void DoCompletion()
	{
		addSnakeHeadProgressSpeech("ID_MISSION_SUPERMARKET_GOT_EM_ALL");
		addMissionCompleteConfirmation("ID_MISSION_MISSIONCOMPLETE");

		SkirmishOptions mainMissionOptions = new SkirmishOptions();
		// The objective target count is handed on to the exit door.
		mainMissionOptions.lastObjectiveTargetCount = objectiveTargetTotal;
		StartCoroutine(OpenExitDoor(mainMissionOptions));
	}

}
