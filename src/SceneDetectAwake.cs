/*
 * Lets the texture manager unload in the editor and clears the zombie renderable cache on each
 * scene's Awake.
 */
using UnityEngine;

public class SceneDetectAwake : MonoBehaviour
{

	void Awake() {
		pumpkin.swf.TextureManager.allowEditorUnload = true;
		ZombieRenderableComponent.clearCache();
	}
	
}
