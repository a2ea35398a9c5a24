/*
 * Moves its pickup toward targetTransform each frame once the pickup has landed, adding moveAccel
 * per second to its speed, so the speed goes from 1 to 3 after one second.
 */
using UnityEngine;

public class MagneticPickupBehaviourTweener : MonoBehaviour
{
		public Transform targetTransform;
		public float time = 2;
	
		public float startTime;

		public float timeNormal;
	
		public float moveSpeed = 1;
		public float moveAccel = 2f;

		public PickupBehaviour pickup;
			
		void Update ()
		{
				if (pickup.m_PhaseId != PickupBehaviour.PHASE_LANDED) {
						return;
				}
				
				Vector3 target = targetTransform.transform.position;
				Vector3 dirVect = target - transform.position;
				dirVect = dirVect.normalized;
				transform.position += dirVect * (Time.deltaTime * moveSpeed);
				moveSpeed += Time.deltaTime * moveAccel;
		}
}
