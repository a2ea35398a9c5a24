/*
 * Short-lived effect object that counts fixed-step time and, once its lifetime passes, hands
 * itself back to the prefab pool, optionally after shrinking to zero scale. create fetches an
 * instance from the pool, or instantiates it from Resources when pooling is off, and runs
 * initFromPool. initFromPool re-enables the clip, renderer and collider components that
 * releaseObject switched off, and resets the timer. The two methods must stay mirror images: a
 * component disabled in one and not re-enabled in the other leaves reused instances partly
 * inactive.
 */
using UnityEngine;
using pumpkin.display;

public class ExplosionBehaivour : MonoBehaviour {
    public AudioClip explode;
    /// <summary>
    /// Lifetime in seconds before release. Start may lengthen it by up to maxTimeRand; for example,
    /// 0.5 with maxTimeRand 0.3 ends up between 0.5 and 0.8.
    /// </summary>
    public float maxTime = 0.5f;
    public string type;
    public float totalTime;
    public float maxTimeRand = 0f;
    public bool randomRotation = false;
    public float fadeInTime = 0f;
    public float fadeOutTime = 0f;
    public ExplosionBehaivourDestroyTween destroyTween = ExplosionBehaivourDestroyTween.none;
    /// <summary>
    /// Scale captured in Awake so initFromPool can undo the shrink tween when the object is reused.
    /// </summary>
    protected Vector3 m_PoolRestoreScale;

    /// <summary>
    /// Static switch shared by every instance: true routes create and releaseObject through the
    /// pool, false through Instantiate and Destroy.
    /// </summary>
    static bool useObjectPool = true;

    void Awake() {
        this.m_PoolRestoreScale = gameObject.transform.localScale;
    }

    // Use this for initialization
    void Start() {

        // Unity runs Start only once per component, so the random yaw and the extra lifetime are
        // picked on first use and kept for every later reuse from the pool.
        if (this.randomRotation) {
            Transform t = this.transform.transform;
            Vector3 rotation = t.localRotation.eulerAngles;
            t.localRotation = Quaternion.Euler(rotation.x, Random.Range(0, 360), rotation.z);
        }
        if (this.maxTimeRand > 0) {
            maxTime += Random.Range(0.0f, this.maxTimeRand);
        }
    }

    void FixedUpdate() {
        // Accumulates the fixed step, so the lifetime is measured in physics ticks rather than
        // rendered frames.
        totalTime += Time.fixedDeltaTime;
        if (this.totalTime > this.maxTime) {
            // Reset here so the counter is already zero before initFromPool runs again.
            totalTime = 0;

            if (this.destroyTween == ExplosionBehaivourDestroyTween.scaleToZero) {
                // Release waits for the tween, so the object stays visible while shrinking;
                // ticking stops meanwhile so no further tween is queued.
                this.enabled = false;
                pumpkin.tweener.Tweener.addTween(gameObject, pumpkin.tweener.Tweener.Hash("scale", Vector3.zero)).OnComplete(() => {                    
                    this.releaseObject();
                });
            }
            else {
                this.releaseObject();
            }
        }
    }

    public void releaseObject( ) {
        if (ExplosionBehaivour.useObjectPool == true) {
            // The object is handed to the pool first. Its behaviours, renderer and collider are
            // then switched off, and it is parked at -10000 on every axis, far from play.
            PrefabPoolBehaivour.instance.releaseObject(this.gameObject);
            this.gameObject.GetComponent<ExplosionBehaivour>().enabled = false;
            if (this.gameObject.GetComponentInChildren<MovieClipBehaviour>()) {
                this.gameObject.GetComponentInChildren<MovieClipBehaviour>().enabled = false;
            }
            if (this.gameObject.GetComponentInChildren<StaticMovieClipBehaviour>()) {
                this.gameObject.GetComponentInChildren<StaticMovieClipBehaviour>().enabled = false;
            }
            SpriteSheetMovieClipBehaviour spriteSheet = this.gameObject.GetComponentInChildren<SpriteSheetMovieClipBehaviour>();
            if (spriteSheet) {
                spriteSheet.enabled = false;
            }

            this.gameObject.GetComponentInChildren<MeshRenderer>().enabled = false;
            if (this.gameObject.collider) {
                this.gameObject.collider.enabled = false;
            }
            this.transform.position = new Vector3(-10000, -10000, -10000);
        }
        else {
            // Non-pooled instances are destroyed outright.
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Puts a pooled instance back in its starting state. It restarts the MovieClip at frame 1 and
    /// restarts the sprite sheet at frame 1, calling Update once so that frame shows at once. It
    /// also re-enables the renderer and collider and zeroes totalTime.
    /// </summary>
    public static void initFromPool(GameObject explosionObj) {
        ExplosionBehaivour explosion = explosionObj.GetComponent<ExplosionBehaivour>();
        explosion.enabled = true;
        MovieClipBehaviour mcb = explosionObj.GetComponentInChildren<MovieClipBehaviour>();
		if (mcb) {
            mcb.enabled = true;
	        mcb.movieClip.gotoAndPlay(1);
		}
        StaticMovieClipBehaviour smcb = explosionObj.GetComponentInChildren<StaticMovieClipBehaviour>();
        if (smcb) {
            smcb.enabled = true;
        }
        explosionObj.GetComponentInChildren<MeshRenderer>().enabled = true;
        SpriteSheetMovieClipBehaviour spriteSheet = explosionObj.GetComponentInChildren<SpriteSheetMovieClipBehaviour>();
        if (spriteSheet) {
            spriteSheet.enabled = true;
            spriteSheet.spriteSheet.currentFrame = 1;
            spriteSheet.spriteSheet.play();
            spriteSheet.Update();
        }
        if (explosionObj.collider) {
            explosionObj.collider.enabled = true;
        }
        // Scale is restored only when a destroy tween is set, since the shrink tween is the only
        // code here that changes it.
        if (explosion.destroyTween != ExplosionBehaivourDestroyTween.none) {
            explosion.transform.localScale = explosion.m_PoolRestoreScale;
        }

        explosion.totalTime = 0;
    }

	/// <summary>
	/// A maxPool of 0 keeps GameConstants.MAX_ACTIVE_PREFABS as the active cap, and any other value
	/// replaces it. The allocation cap stays MAX_ALLOC_PREFABS. When the pool yields no instance,
	/// null is returned as is, so callers have to check it.
	/// </summary>
	public static GameObject create(string prefabName, int maxPool = 0) {
		if (ExplosionBehaivour.useObjectPool == true) {
            int maxActivePrefabs = GameConstants.MAX_ACTIVE_PREFABS;
            int maxAllocPrefabs = GameConstants.MAX_ALLOC_PREFABS;
            if (maxPool != 0) {
                maxActivePrefabs = maxPool;
            }
            GameObject explosionInstance = PrefabPoolBehaivour.instance.instancePrefab(prefabName, maxActivePrefabs, maxAllocPrefabs);
            if (explosionInstance) {
                ExplosionBehaivour.initFromPool(explosionInstance);
            }
            return explosionInstance;
		}
		else {
			// Without pooling, the prefab is loaded and instantiated directly, and initFromPool is
			// not run.
			return ((GameObject)Instantiate(Resources.Load(prefabName)));
		}
	}
}
