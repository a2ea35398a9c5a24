/*
 * Runs a short-lived effect object. On start it plays the explode clip and, when randomRotation is
 * set, picks a yaw of 0 to 24 or 335 to 359 degrees while keeping X and Z. FixedUpdate adds up
 * fixed time, and once maxTime is passed it releases the object. With pooling on, create takes an
 * instance from PrefabPoolBehaivour and initFromPool re-enables its parts and restarts the clip.
 * releaseObject disables those parts and returns the object to the pool, and OnPoolEnable replays
 * Start.
 */
using UnityEngine;

using pumpkin.display;
using pumpkin.tweener;


public class EntrailBehaviour : MonoBehaviour
{
	public AudioClip explode;
	
	public string type;
	
	public float totalTime = 0.0f;
	public float maxTime = 3.0f;
	
	public bool randomRotation = true;

    /// <summary>
    /// Static, so one pooling choice covers every entrail, and create and releaseObject always
    /// agree.
    /// </summary>
    static bool useObjectPool = true;

    // Use this for initialization
    void Start()
    {
        SoundManager.instance.PlaySfxAudioClip(explode);

        if (randomRotation)
        {
            var rotVec3 = transform.transform.localRotation.eulerAngles;

            // The integer Range(0,2) gives 0 or 1, so each side of the yaw band is picked half the
            // time.
            if (UnityEngine.Random.Range(0, 2) > 0)
            {
                transform.transform.localRotation = Quaternion.Euler(rotVec3.x, UnityEngine.Random.Range(0, 25), rotVec3.z);
            }
            else
            {
                transform.transform.localRotation = Quaternion.Euler(rotVec3.x, UnityEngine.Random.Range(335, 360), rotVec3.z);
            }
        }
    }

    public void OnPoolEnable()
    {
        Start();
    }

    void FixedUpdate()
    {
        totalTime += Time.fixedDeltaTime;

        if (totalTime > maxTime)
        {
            releaseObject();
        }
    }

    public void releaseObject()
    {
        if (useObjectPool)
        {
            PrefabPoolBehaivour.instance.releaseObject(gameObject);
            gameObject.GetComponent<EntrailBehaviour>().enabled = false;

            var mc = gameObject.GetComponentInChildren<MovieClipBehaviour>();
            mc.enabled = false;

            var rend = gameObject.GetComponentInChildren<MeshRenderer>();
            rend.enabled = false;

            if (gameObject.collider)
            {
                gameObject.collider.enabled = false;
            }

        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static void initFromPool(GameObject entrailObj)
    {
        var entrail = entrailObj.GetComponent<EntrailBehaviour>();
        entrail.enabled = true;

        var mc = entrailObj.GetComponentInChildren<MovieClipBehaviour>();
        if (mc)
        {
            mc.enabled = true;
            mc.movieClip.gotoAndPlay(1);
            mc.movieClip.alpha = 1;
            // The clip starts at a tenth of its size, grows to full over 2 seconds and then fades
            // over 1, for 3 seconds in all, equal to the default maxTime.
            var scale = 0.1f;

            mc.movieClip.scaleX = mc.movieClip.scaleY = scale;
            Tweener.addTween(mc.movieClip, Tweener.Hash("scaleX", 1f, "scaleY", 1f, "time", 2f)).OnComplete(delegate()
            {
                Tweener.addTween(mc.movieClip, Tweener.Hash("alpha", 0f, "time", 1f)).OnComplete(delegate() { });
            });
        }

        var rend = entrailObj.GetComponentInChildren<MeshRenderer>();
        rend.enabled = true;

        if (entrailObj.collider)
        {
            entrailObj.collider.enabled = true;
        }

        // Restarts the lifetime; without it, a reused object would be released on its first step.
        entrail.totalTime = 0;
    }

    public static GameObject create(string prefabName)
    {
        if (useObjectPool)
        {
            var obj = PrefabPoolBehaivour.instance.instancePrefab(prefabName);
            initFromPool(obj);
            return obj;
        }
        // The non-pooled path instantiates directly and skips initFromPool.
        return (GameObject)Instantiate(Resources.Load(prefabName));
    }
}
