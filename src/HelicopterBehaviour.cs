using UnityEngine;
using pumpkin.display;

public class HelicopterBehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () {
		MovieClipBehaviour bhav = this.GetComponent< MovieClipBehaviour >();
		MovieClip helicopter_mc = bhav.movieClip;
		// Draws the helicopter half transparent.
		helicopter_mc.alpha = 0.5f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
