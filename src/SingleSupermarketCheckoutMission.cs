using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.core.text;

/// <summary>
/// Supermarket checkout objective
/// </summary>
public class SingleSupermarketCheckoutMission : BaseObjectiveMissionBehaviour
{
	/// <summary>
	/// Pickup item names for mission - pickup total
	/// </summary>
	public string[] checkoutPickupNames;
	/// <summary>
	/// Target total of items to check out
	/// </summary>
	public int objectiveTotal;
	/// <summary>
	/// Current checkouts in the level
	/// </summary>
	public CheckoutBehaviour[] checkouts;
	/// <summary>
	/// Last pickup index to check add pickups
	/// </summary>
	private int lastPickupIndex = 0;
	/// <summary>
	/// Levelbased selector for collectable pickups - inherited from previous level
	/// </summary>
	public string checkoutPickupSelector = string.Empty;
	/// <summary>
	///  Randomized min total of collection goal
	/// </summary>
	public int objectiveRandomMinTotal = 15;
	/// <summary>
	///  Randomized max total of collection goal
	/// </summary>
	public int objectiveRandomMaxTotal = 20;
	/// <summary>
	/// Progress bar icon used for collection mission
	/// </summary>
	public string collectionProgressIcon = string.Empty;
	/// <summary>
	/// Description for collection progress bar
	/// </summary>
	public string collectionProgressDesc = "ID_MISSION_SUPERMARKET_DEFAULT_CHECKOUT_ITEMS";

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

	public int pickupsCollected;
	public int pickupsCheckedOut;
	public int civilianCount;

	private List<CivilianNPC> civiliansSpawned = new List<CivilianNPC>();
	public List<string> addedPickups = new List<string>();

	public override void OnMissionStart()
	{
		// add level pickup to mission target
		if (!string.IsNullOrEmpty(checkoutPickupSelector) && checkoutPickupSelector != GameConstants.DEFAULT_PICKUP_SELECTOR)
		{
			MissionManagerBehaviour.instance.activePickupSelectors.Add(checkoutPickupSelector);
			// allow pickup ids from stored pickup selector or the starter configured
			if (checkoutPickupNames == null || checkoutPickupNames.Length == 0)
			{
				PickupSpawnRandChanceVO collectItems = StoreService.instance.getRandPickupSelector(checkoutPickupSelector);
				if (collectItems != null)
				{
					checkoutPickupNames = collectItems.pickupIDs;
				}
			}
		}

		// randomize target objective count
		if (objectiveTotal <= 0)
		{
			// Zero or negative means randomize; 15 and 20 give 15 to 19.
			objectiveTotal = Random.Range(objectiveRandomMinTotal, objectiveRandomMaxTotal);
		}

		// find checkouts
		checkouts = (CheckoutBehaviour[])FindObjectsOfType(typeof(CheckoutBehaviour));
		for (int i = 0; i < checkouts.Length; i++)
		{
			checkouts[i].supermarketMission = this;
		}

		StartCoroutine(DoCheckoutMission());
	}


	public override void OnMissionCompleted()
	{
		base.OnMissionCompleted();
		// remove level pickup from mission target
		if (!string.IsNullOrEmpty(checkoutPickupSelector) && checkoutPickupSelector != GameConstants.DEFAULT_PICKUP_SELECTOR)
		{
			MissionManagerBehaviour.instance.activePickupSelectors.Remove(checkoutPickupSelector);
		}
	}

	// Do pickup collection part of the mission
	private IEnumerator DoCheckoutMission()
	{
		HUD.HUDObjectiveProgressBar progressBar = HUD.instance.addObjectiveProgressBar(collectionProgressIcon, HUD.HUDObjectiveProgressBarType.Zombie);
		progressBar.setDesc(collectionProgressDesc);
		int bonusCount = 0;
		while (true)
		{
			yield return null;
			if (PauseManager.g_GamePaused)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(0.5f);

			// Check how many pickups have been collected
			List<string> pickupItemNamesCollected = HUD.instance.m_PickupsCollected;

			pickupsCollected = 0;
			// Scans only entries added since the last tick, so each collected item is queued once;
			// pickupsCollected counts only this tick's new matches.
			for (int i = lastPickupIndex; i < pickupItemNamesCollected.Count; i++)
			{

				// checkoutPickupNames must be non-null here; Array.IndexOf throws on a null array.
				int index = System.Array.IndexOf(checkoutPickupNames, pickupItemNamesCollected[i]);
				if (index != -1)
				{
					pickupsCollected++;
					// needs to be checked out
					addedPickups.Add(pickupItemNamesCollected[i]);
				}
			}

			// update list index for current pickups
			lastPickupIndex = pickupItemNamesCollected.Count;

			bool checkoutAvail = false;
			// Tills are active while any queued item waits to be checked out.
			if (addedPickups.Count > 0)
			{
				checkoutAvail = true;
			}
			for (int i = 0; i < checkouts.Length; i++)
			{
				checkouts[i].setCheckoutActive(checkoutAvail, false);
			}
			// update progress
			progressBar.setWaveProgress(pickupsCheckedOut, objectiveTotal, 1f, false);

			// Check if we have enough collectables
			if (pickupsCheckedOut >= objectiveTotal)
			{
				break;
			}

			civilianCount = GameDirector.instance.civilians.Count;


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
				if (spawnCiv > 0)
				{
					yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(civiliansSpawned, spawnCiv, true, true));
				}

			}
		}

		// close progress bar
		progressBar.close();

		// close checkouts
		for (int i = 0; i < checkouts.Length; i++)
		{
			checkouts[i].setCheckoutActive(false, false);
		}


		// next mission

		addSnakeHeadProgressSpeech("ID_MISSION_SUPERMARKET_GOT_EM_ALL");
		addMissionCompleteConfirmation("ID_MISSION_MISSIONCOMPLETE");
		// Gives the completion speech time to play before the door opens.
		yield return StartCoroutine(WaitOrSkip(2f));
		SkirmishOptions mainMissionOptions = new SkirmishOptions();
		mainMissionOptions.lastObjectiveTargetCount = objectiveTotal;
		StartCoroutine(OpenExitDoor(mainMissionOptions));

	}

	// Called by checkout
	public void OnCheckoutItems(int cnt)
	{
		// Counts are added as given, with no cap at the target.
		pickupsCheckedOut = pickupsCheckedOut + cnt;
	}
}
