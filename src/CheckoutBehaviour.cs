/*
 * Runs a supermarket checkout that, while active, turns each arrival of the snake's head drone
 * into one queued pickup. The pickup flies from the head to a target point and is then used.
 * spawnNextItem takes the mission's queued pickup ids in order, and checkoutPickup spawns and
 * tweens the pickup. When the tween completes, the result goes back through OnCheckoutItems.
 * OnSpawnBark, OnBeginCheckoutItems and OnCheckoutItems are virtual hooks for subclasses. A
 * coroutine started in Start keeps loose pickups pushed out of the checkout's box.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.geom;
using pumpkin.tweener;
using pumpkin.display;

public class CheckoutBehaviour : MonoBehaviour {

	public bool checkoutActive;
	public SingleSupermarketCheckoutMission supermarketMission;

	OffScreenIndicator exitIndicator;

	// Use this for initialization
	protected virtual void Start () {
		// Forced so the indicator frame and off-screen indicator match the inspector value even
		// though the field already holds it.
		setCheckoutActive(checkoutActive, true);
		StartCoroutine(removePickupsFromCheckout());
	}

	public virtual void setCheckoutActive(bool active, bool force = false) {
		if (checkoutActive == active && !force) return;
		checkoutActive = active;
		var indMod = GetComponentInChildren<StaticMovieClipBehaviour>();
		MovieClip indInner = indMod.movieClip.getChildByName<MovieClip>("inner");
		// Frame 2 of the "inner" clip shows the active state and frame 1 the inactive state;
		// renderFrame then redraws it.
		indInner.gotoAndStop(checkoutActive ? 2 : 1);
		indMod.renderFrame();
		if (checkoutActive) {
			if (!exitIndicator) {
				exitIndicator = OffScreenIndicator.createOffScreenIndicator(gameObject);
			}
		} else {
			if (exitIndicator) {
				exitIndicator.destroyIndicator();
			}
		}
	}

	void OnProxyTriggerEnter(Collider other) {
		if (!checkoutActive) return;
		if (other.tag == "zombieDrone") {
			ZombieDroneBehaviour zDrone = other.GetComponent<ZombieDroneBehaviour>();
			// Only the head drone counts, so one pass of the snake spawns one item rather than one
			// per segment.
			if (!zDrone.isHead) return;
			Debug.Log("CheckoutBehaviour OnTriggerEnter " + other.tag);
			spawnNextItem();
		}
	}

	void spawnNextItem() {
		// An empty queue does nothing. Otherwise ids are taken first-in, first-out.
		if (supermarketMission.addedPickups.Count <= 0) return;
		string pickupItemId = supermarketMission.addedPickups[0];
		supermarketMission.addedPickups.RemoveAt(0);
		checkoutPickup(SnakeController.instance.currentHead.transform.position, pickupItemId, 1);
		OnSpawnBark();
	}

	protected virtual void OnSpawnBark() {
		GameSoundManager.instance.playSfx(SfxConstants.SFX_SUPERMARKET_CHECKOUT_BEEP, 1, null);
		int itemsToGo = -1;
		string barkID = "ID_CHECKOUT_BEEP";
		if (supermarketMission) {
			// Stays -1 without a mission, which leaves the plain beep bark. With a total of 10 and
			// 9 checked out, for example, 1 remains and the last-one bark is chosen.
			itemsToGo = supermarketMission.objectiveTotal - supermarketMission.pickupsCheckedOut;
		}
		Transform speechTarget = transform.FindChild("SpeechBubbleTarget") == null ? transform : transform.FindChild("SpeechBubbleTarget");
		if (itemsToGo == 1) {
			barkID = "ID_CHECKOUT_LASTONE";
		}else if (itemsToGo == 3) {
			barkID = "ID_CHECKOUT_3_TO_GO";
		}
		NarritiveSpeechBehaviour.speechBubble(speechTarget.position, barkID, 2f, gameObject, 1);
	}

	void checkoutPickup(Vector3 fromPos, string usePickupItemName, int amt)
	{
		var targetPos = transform.FindChild("PickupTarget").transform.position;
		var pickupEntry = StoreService.instance.getPickup(usePickupItemName);
		var pickup = Instantiate(Resources.Load(GameConstants.PICKUP_TEMPLATE)) as GameObject;
		pickup.transform.position = fromPos;
		var pb = pickup.GetComponent<PickupBehaviour>();
		// A disabled collider gives the flying pickup no collisions while it is tweened.
		pickup.collider.enabled = false;
		var ts = pb.gfx.GetComponent<TopDownSortBehaivour>();
		ts.layerId = 2f;
		ts.isDirty = true;
		// The sort layer is applied once by hand, then sorting is switched off so it stays fixed
		// during the flight.
		ts.Update();
		ts.enabled = false;
		pb.setPickupEntry(pickupEntry);
		OnBeginCheckoutItems(amt);

		// A random 0 to 0.3 s delay staggers items that start together. Use and the checkout hook
		// only run once the 1.5 s flight ends.
		Tweener.addTween(pickup, Tweener.Hash("delay", UnityEngine.Random.Range(0.0f, 0.3f), "position", targetPos, "time", 1.5f, "transition", Tweener.TransitionType.easeInCubic)).OnComplete(delegate {

			if (ts) {
				ts.Update ();
				ts.enabled = false;
			}

			pb.use(false);
			OnCheckoutItems(amt);
		});
	}

	protected virtual void OnBeginCheckoutItems(int amt) {
	}

	protected virtual void OnCheckoutItems(int amt) {
		if (supermarketMission) {
			supermarketMission.OnCheckoutItems(amt);
		}
	}

	IEnumerator removePickupsFromCheckout() {
		var boxCollider = collider as BoxCollider;
		if (!boxCollider) yield break;
		// The bounds are read once, so later moves or resizes of the checkout are not tracked.
		// Expand adds 0.5 to the box size on each axis.
		Bounds checkBounds = boxCollider.bounds;
		checkBounds.Expand(0.5f);
		while(true) {
			yield return new WaitForSeconds(1f);
			var pickups = GameDirector.instance.pickups;
			int checkCnt = 0;
			for (int i = 0; i < pickups.Count; i++) {
				checkCnt++;
				// After every 128 entries the scan waits an extra second, which spreads long
				// pickup lists over time.
				if (checkCnt > 128) {
					checkCnt = 0;
					yield return new WaitForSeconds(1.0f);
				}
				if (!pickups[i]) continue;
				// Pickups that already carry a tweener component are skipped, which leaves items
				// in flight, including checkout items, alone.
				if (checkBounds.Contains(pickups[i].transform.position) && !pickups[i].GetComponent<GameObjectTweenerBehaviour>()) {
					var spawnDist = UnityEngine.Random.Range(0.75f, 1.4f);
					Angle a = new Angle(UnityEngine.Random.Range(0, 360));
					// Each offending pickup is sent to a random point 0.75 to 1.4 units from the
					// checkout centre, in a random direction on the XZ plane.
					var randProjected = a.projectPointVector3XZ(spawnDist);
					Vector3 targetSpawnPos = transform.position + randProjected;
					Tweener.addTween(pickups[i].gameObject, Tweener.Hash("position", targetSpawnPos, "transition", Tweener.TransitionType.easeOutSine));
				}
			}
		}
	}
}
