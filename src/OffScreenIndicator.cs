/*
 * Keeps an indicator at the screen edge, pointing at a tracked object while that object is outside
 * the main camera's view, and hides the indicator while the object is on screen. Instances come
 * from a prefab through the static factory, which assigns the target.
 */
using UnityEngine;

public class OffScreenIndicator : MonoBehaviour
{
	public GameObject trackObject;
	public bool autoDestroy = true;

	// for each frame. update the indacator position
	void Update()
	{
		if (!enabled) { return; }

		// Unity's null test is true for a destroyed object, while the plain reference test tells a
		// destroyed target apart from an unset one, so cleanup runs only once.
		if (!trackObject) {
			if (autoDestroy && (object)trackObject != null) {
				destroyIndicator();
			}
			
			return;
		}

		var viewportPos = Camera.main.WorldToViewportPoint(trackObject.transform.position);

		// The on-screen window is slightly larger than the viewport, while the clamp below is
		// tighter, so the indicator sits inset from the edges.
		if (viewportPos.x > -0.01f && viewportPos.x < 1.05f && viewportPos.y > -0.01f && viewportPos.y < 1.05f) {
			renderer.enabled = false;	
		}
		else {
			renderer.enabled = true;

			// clamp values to keep the indicator inside the screen
			viewportPos.x = Mathf.Clamp(viewportPos.x, 0.05f, 0.95f);
			viewportPos.y = Mathf.Clamp(viewportPos.y, 0.05f, 0.85f);

			// set the position
			transform.position = Camera.main.ViewportToWorldPoint(viewportPos) + new Vector3(0, 10, 0);		
			
			// look at the target
			transform.LookAt(trackObject.transform.position);
		}
	}
	
	public void destroyIndicator() {
		if ((object)trackObject == null) return;

		// Parks the indicator far from the camera rather than destroying it; clearing the
		// reference makes Update skip later cleanup.
		transform.position = new Vector3(-1000, -1000, -1000);
		trackObject = null;
	}

	public static OffScreenIndicator createOffScreenIndicator(GameObject target ) {
		var indicatorObj = (GameObject) Instantiate(Resources.Load("Prefabs/OffScreenIndicator"));
		var indicator = indicatorObj.GetComponent<OffScreenIndicator>();
		indicator.trackObject = target;
		indicator.enabled = true;
		return indicator;
	}
}
