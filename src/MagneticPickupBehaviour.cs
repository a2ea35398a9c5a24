/*
 * Each frame, finds every pickup in the scene and pulls those within magnetRange of this object
 * toward it. In snap mode, on by default, it attaches a tweener to each pickup; otherwise it moves
 * the pickup directly at moveSpeed.
 */
using UnityEngine;

public class MagneticPickupBehaviour : MonoBehaviour
{
		bool snapToTarget = true;
	
		public float magnetRange = 4;
		public float moveSpeed = 1;
		public float moveAccel = 1f;

		void Update ()
		{	
				Vector3 targetPos = transform.position;
				PickupBehaviour[] pickups = (PickupBehaviour[])
						FindObjectsOfType (typeof(PickupBehaviour));

				for (int i = 0; i < pickups.Length; i++) {
						PickupBehaviour pickup = pickups [i];
						// Pickups that already carry a tweener are skipped, so no pickup gets a
						// second one on later frames.
						if (snapToTarget && pickup.GetComponent<MagneticPickupBehaviourTweener> ()) {
								continue;
						}
						
						Vector3 dirVect = targetPos - pickups [i].transform.position;
						float dist = dirVect.magnitude;
						// The distance is in world units from this object: a pickup 3 units away
						// is pulled when magnetRange is 4.
						if (dist < magnetRange) {
								if (snapToTarget) {
										//tween the item to target
										MagneticPickupBehaviourTweener mpb = pickup.gameObject.AddComponent<MagneticPickupBehaviourTweener>();
										mpb.targetTransform = transform;
										mpb.pickup = pickup;
								} else {
										dirVect = dirVect.normalized;
										pickups [i].transform.position += dirVect * (Time.deltaTime * moveSpeed);
								}
						}
				}
		}
	
}
