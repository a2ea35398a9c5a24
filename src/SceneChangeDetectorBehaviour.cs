/*
 * Logs a message when the behaviour starts, and again on its first frame update only.
 */
using UnityEngine;

public class SceneChangeDetectorBehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () {

		Debug.Log("SceneChangeDetectorBehaviour Start");
	}

    /// <summary>
    /// Latches after the first Update log, so later frames stay silent.
    /// </summary>
    private bool doneUpdate = false;

    void Update()
    {
        if (doneUpdate == false)
        {
            doneUpdate = true;
            Debug.Log("SceneChangeDetectorBehaviour Update");
        }
    }

}
