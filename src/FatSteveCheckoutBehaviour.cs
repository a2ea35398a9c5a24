/*
 * Turns the checkout into a character that eats each checked-out item. The character grows by 0.1
 * scale per item up to endScale and shows an eating frame while an item is in flight. Its
 * destructible objective is destroyed once the mission has no items left. Left and right move
 * objects are tweened back to markers fixed in the checkout's space after every item.
 * setCheckoutActive is emptied, so the base indicator logic never runs.
 */
using UnityEngine;
using System;
using pumpkin.tweener;

public class FatSteveCheckoutBehaviour : CheckoutBehaviour {

	public GameObject leftMoveObject;
	public GameObject rightMoveObject;

	GameObject LeftObjMarker;
	GameObject RightObjMarker;
	public ObjectiveDestructableBehaviour steveDestrucable;

	public float endScale = 2;
	public float currentScale = 1;

	string[] ID_STEVE_CHECKOUT_MUNCH_LIST = new string[]{"ID_STEVE_CHECKOUT_MUNCH_1", "ID_STEVE_CHECKOUT_MUNCH_2", "ID_STEVE_CHECKOUT_MUNCH_3"};

	// Use this for initialization
	protected override void Start () {
		base.Start();
		// Starts from the checkout's world x scale, so a prefab placed at scale 1.5 grows from
		// 1.5.
		currentScale = transform.lossyScale.x;

		steveDestrucable.transform.localScale = Vector3.one * currentScale;

		LeftObjMarker = new GameObject();
		LeftObjMarker.name = "LeftObjMarker";
		// The markers are children of the checkout and keep the objects' starting positions in its
		// space.
		LeftObjMarker.transform.parent = this.transform;
		LeftObjMarker.transform.position = leftMoveObject.transform.position;

		RightObjMarker = new GameObject();
		RightObjMarker.name = "RightObjMarker";
		RightObjMarker.transform.parent = this.transform;
		RightObjMarker.transform.position = rightMoveObject.transform.position;

		syncLeftRightObjects();
	}

	void syncLeftRightObjects() {
		// The right object starts 0.1 s after the left one, so the two move slightly out of step.
		Tweener.addTween(leftMoveObject, Tweener.Hash("position", LeftObjMarker.transform.position, "delay", 1, "transition", Tweener.TransitionType.easeInOutQuad));
		Tweener.addTween(rightMoveObject, Tweener.Hash("position", RightObjMarker.transform.position, "delay", 1.1f, "transition", Tweener.TransitionType.easeInOutQuad));
	}

	/// <summary>
	/// Left empty, so calls from base Start or elsewhere neither change the indicator frame nor
	/// create an off-screen indicator.
	/// </summary>
	public override void setCheckoutActive(bool active, bool force = false) {
	}

	protected override void OnSpawnBark() {
		GameSoundManager.instance.playSfx(SfxConstants.SFX_STEVE_CHECKOUT_MUNCH, 1, null);

		int itemsToGo = -1;
		// A random munch line, replaced by the last-one or three-to-go line when exactly 1 or 3
		// items remain.
		string barkID = ID_STEVE_CHECKOUT_MUNCH_LIST[UnityEngine.Random.Range(0, ID_STEVE_CHECKOUT_MUNCH_LIST.Length)];
		if (supermarketMission) {
			itemsToGo = supermarketMission.objectiveTotal - supermarketMission.pickupsCheckedOut;
		}
		Transform speechTarget = transform.FindChild("SpeechBubbleTarget") == null ? transform : transform.FindChild("SpeechBubbleTarget");
		if (itemsToGo == 1) {
			barkID = "ID_CHECKOUT_LASTONE";
		} else if (itemsToGo == 3) {
			barkID = "ID_CHECKOUT_3_TO_GO";
		}

		NarritiveSpeechBehaviour.speechBubble(speechTarget.position
		                                      , barkID
		                                      , 2f
		                                      , this.gameObject
		                                      , GameConstants.SPEECH_PRIORITY_OBJECTIVE);
	}

	protected override void OnBeginCheckoutItems(int amt) {
		setActiveObjective(true);
	}

	protected override void OnCheckoutItems(int amt) {
		base.OnCheckoutItems(amt);
		// Growth is capped: from 1.95 the value goes to 2.05 and is clamped back to the default
		// endScale of 2.
		currentScale += 0.1f;
		if(currentScale > endScale)
			currentScale = endScale;
		Tweener.addTween(steveDestrucable.gameObject, Tweener.Hash("scale", Vector3.one * currentScale)).OnComplete(delegate {
			// The eating frame is cleared only after the growth tween ends. Any remaining count of
			// zero or less triggers the objective's destruction.
			setActiveObjective(false);
			// check if the last one has been checked out.
			if (supermarketMission) {
				int itemsToGo = supermarketMission.objectiveTotal - supermarketMission.pickupsCheckedOut;
				if (itemsToGo <= 0) {
					steveDestrucable.doObjectiveDestroy();
				}
			}
		});
		
		syncLeftRightObjects();
	}

	public void setActiveObjective(bool setting) {
		// Without an inner clip the frame switch is skipped: frame 3 for eating, frame 1 at rest.
		if (steveDestrucable.inner == null) return;
		steveDestrucable.inner.gotoAndStop(setting ? 3 : 1);
	}

}
