/*
 * Trigger component whose handler, while isEnabled is true, checks entering objects for the
 * zombieDrone tag.
 */
using UnityEngine;

public class KeyPickupObjective : MonoBehaviour {
    public bool isEnabled = true;
	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter(Collider other) {
        if (!this.isEnabled) {
            return;
        }
        if (other.gameObject.tag == "zombieDrone") { 
            
            
        }
    }
}
