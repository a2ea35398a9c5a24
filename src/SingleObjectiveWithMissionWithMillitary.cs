using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.core.text;

/// <summary>
/// Destructable objective from previous levelp
/// </summary>
public class SingleObjectiveWithMissionWithMillitary : BaseObjectiveMissionBehaviour
{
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
	/// Not read by the shown methods.
	/// </summary>
	public int initialMineDrop = 0;
	/// <summary>
	/// Total amount of mines to destroy objective
	/// </summary>
	public int mineDropTotal = 0;
	/// <summary>
	/// Total amount of rounds used to deploy the mines - split over the total above
	/// </summary>
	public int mineDropsRounds = 0;
	/// <summary>
	/// Amount of spawned civilians that triggers a mine drop
	/// </summary>
	public int mineDropsObjectiveTrigger = 0;
	/// <summary>
	/// Amount of mines dropped per round
	/// </summary>
	public int mineDropsPerRound = 0;

	/// <summary>
	/// Humans spawned since the last mine drop; reset when a drop starts.
	/// </summary>
	private int mineSpawnCounter = 0;

	public override void OnObjectiveMissionInit()
	{
		// custom starting block
		if (mineDropsObjectiveTrigger == 0)
		{
			// Zero means use the defaults: a drop every 5 spawned humans, 3 mines per round.
			mineDropsObjectiveTrigger = 5;
		}
		if (mineDropsPerRound == 0)
		{
			mineDropsPerRound = 3;
		}
	}

	public override void OnMissionStart()
	{
		// randomize target objective count
		if (objectiveTargetTotal == 0)
		{
			objectiveTargetTotal = Random.Range(objectiveRandomMinTotal, objectiveRandomMaxTotal);
		}

		StartCoroutine(DoObjectiveMission());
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
		yield return StartCoroutine(WaitOrSkip(2f));
		// set up objectives
		ObjectiveDestructableBehaviour currentObjective = getTargetObjective();

		// set up zombie progess colleting civilians
		HUD.HUDObjectiveProgressBar progressBar = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_BRAIN, HUD.HUDObjectiveProgressBarType.Zombie);
		progressBar.setDesc("ID_MISSION_SINGLEDESTRUCTCOLLECT_GUZZLE_ALL_HUMANS");
		int bonusCount = 0;
		int spawnCount = 0;
		int zombieCount = 0;
		int lastZombieCount = 0;
		float lastProgressTime = Time.timeSinceLevelLoad;
		GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NEW_1);
		while (!debugSkipNextObjective)
		{
			yield return null;
			if (PauseManager.g_GamePaused)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(0.5f);

			// check if we have targets to guzzle - spawn realtime civilians if needed
			if (GameDirector.instance.civilians.Count < 1)
			{
				bonusCount = bonusCount + 1;
				if (bonusCount > Random.Range(bonusSpawnCivTriggerMin, bonusSpawnCivTriggerMax))
				{
					int spawnCiv = Random.Range(bonusSpawnCivMin, bonusSpawnCivMax);
					spawnCount = spawnCount + spawnCiv;
					// spawn some civilians
					yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(null, spawnCiv, true, true));
					bonusCount = 0;
					// Both bonus batches and single spawns feed the mine counter.
					mineSpawnCounter = mineSpawnCounter + spawnCiv;
				}
				else
				{
					int spawnCiv = 1;
					yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(null, spawnCiv, true, true));
					mineSpawnCounter = mineSpawnCounter + spawnCiv;

				}
			}

			// spawn mines into the mix once we pass target artefrec human goal
			if (mineSpawnCounter >= mineDropsObjectiveTrigger)
			{
				mineSpawnCounter = 0;
				// Blocks this loop until the drop ends: about 4s plus 1s per mine, so 3 mines take
				// about 7s.
				yield return StartCoroutine(DoMinesDrop(mineDropsPerRound));
			}


			// update progress
			zombieCount = GameDirector.instance.adjustedZombieCount;
			int civTotal = GameDirector.instance.civilians.Count;
			progressBar.setWaveProgress(zombieCount, objectiveTargetTotal, 1f, false);


			// Done on reaching the zombie target, or when no humans remain and bonus batches alone
			// have reached it.
			if (zombieCount >= objectiveTargetTotal || ((civTotal == 0) && (spawnCount >= objectiveTargetTotal)))
			{
				// allow objective to be used
				Debug.Log("Objective complete");
				currentObjective.isObjectiveAvailable = true;
				currentObjective.setActiveObjective(true);
				currentObjective.setActiveRotationTwitch();

				// zomie barks are set initially
				if (objectiveBarks != null && objectiveBarks.Length > 0)
				{
					currentObjective.setRandomBarks(objectiveBarks);
				}
				else if (currentObjective.barks != null && currentObjective.barks.Length > 0)
				{
					currentObjective.setRandomBarks(currentObjective.barks);
				}
				break;
			}
			else if ((lastZombieCount != zombieCount) && (Time.timeSinceLevelLoad - lastProgressTime > 5f))
			{
				// Example: target 12 with 5 zombies gives 7 to go, so speech has a 25% chance.
				int toGoCnt = objectiveTargetTotal - zombieCount;
				bool allowSpeech = false;
				// allow speech based on current total left ie if few left we alway check
				if (toGoCnt > 5)
				{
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
			lastZombieCount = zombieCount;

		}


		// skip closing btn used  - skip the mission
		debugSkipNextObjective = false;

		// mission to destroy target
		// set up objective progress bar
		progressBar = HUD.instance.addObjectiveProgressBar(objectiveProgressIcon, HUD.HUDObjectiveProgressBarType.Zombie);
		progressBar.setDesc(objectiveProgressDesc);
		GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NEW_1);
		OffScreenIndicator ofscreenIndicator = addActivateIndicator(currentObjective);
		while (!debugSkipNextObjective)
		{
			yield return new WaitForSeconds(0.5f);

			// update progress
			progressBar.setWaveProgress(currentObjective.attackCount, currentObjective.requiredAttacks, 1f, false);

			// update hud
			if (currentObjective.completed)
			{
				Debug.Log("Objective anim complete!");
				break;
			}
		}




		// skip closing btn used  - skip the mission
		debugSkipNextObjective = false;
		HUD.instance.setModeOverlay(null, 0f);
		ofscreenIndicator.destroyIndicator();

		// guzzle the remaining humans for completion
		do
		{
			// No new bar is made here; progressBar still holds the destroy-stage bar, which is
			// closed after this loop.
			yield return null;
			if (PauseManager.g_GamePaused)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(0.5f);

			// update progress
			int civTotal = GameDirector.instance.civilians.Count;
			if (civTotal <= 0 || debugSkipNextObjective)
			{
				// add complete btn
				HUD.instance.addGenericConfirmText("ID_MISSION_SINGLEDESTRUCTCOLLECT_LEVEL_COMPLETE", Color.green);
				break;
			}
			else if (civTotal <= 1)
			{
				// At most once per 10s since the last progress speech.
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
		mainMissionOptions.lastObjectiveTargetCount = objectiveTargetTotal;
		StartCoroutine(OpenExitDoor(mainMissionOptions));
	}


	public IEnumerator DoMinesDrop(int amt)
	{
		// The plane animation plays first, and mines start falling 4s later.
		Instantiate((GameObject)Resources.Load("prefabs/military/PlaneAnim"));
		yield return new WaitForSeconds(4f);
		// drop the mines
		for (int i = 0; i < amt; i++)
		{
			Vector3 spawnPos = Vector3.zero;
			// When no free spot is found, that mine is skipped but the 1s wait still runs.
			if (m_LevelBuilder.getRandomFreePlacePos(ref spawnPos, 0.7f, m_SpawningMines))
			{
				dropMilitaryPrefab("prefabs/military/Mine", spawnPos, 5f);
			}
			yield return new WaitForSeconds(1f);
		}
	}
}
