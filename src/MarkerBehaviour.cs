/*
 * Draws a green unit-size cross in the horizontal plane at the object's position as a scene-view
 * gizmo.
 */
using UnityEngine;

public class MarkerBehaviour : MonoBehaviour {

	void OnDrawGizmos () {
		float s = 1;

		float h = s / 2;
		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.position - new Vector3(h, 0, h), transform.position + new Vector3(h, 0, h));
		Gizmos.DrawLine(transform.position - new Vector3(-h, 0, h), transform.position + new Vector3(-h, 0, h));
	}
}
