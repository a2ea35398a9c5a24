/*
 * Debris piece taken from the prefab pool. On each use it picks a random still frame, spins under
 * decaying torque and keeps its child "gfx" at height 1. After a randomised lifetime it shrinks
 * gfx to zero over one second and returns itself to the pool. Awake caches gfx and its scales,
 * Start picks the first frame and calls initFromPool, and OnPoolEnable calls initFromPool again
 * for later reuses. FixedUpdate drives the lifetime through totalTime and done, and the shrink
 * through m_TweenTime.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using pumpkin.display;

public class GibBehaivour : MonoBehaviour {
    /// <summary>
    /// Child named "gfx", found in Awake. Every visual change and the height clamp act on it, not
    /// on the root.
    /// </summary>
    GameObject gfx;
    MovieClip gib_mc;
    StaticMovieClipBehaviour smc;

    public AudioClip explode;
    public string type;
    public float totalTime;
    public float maxTimeRand = 0f;
    public bool randomRotation = false;
    public float fadeInTime = 0f;
    public float fadeOutTime = 0f;
    public ExplosionBehaivourDestroyTween destroyTween = ExplosionBehaivourDestroyTween.none;
    public bool done = false;
    public Vector3 m_PoolRestoreScale;
    /// <summary>
    /// Effective lifetime for the current use: maxTime, or GameConfigVO.gibMinTime when maxTime is
    /// 0, plus a random part.
    /// </summary>
    public float m_MaxTime;
    public float m_MaxTimeRand;

    /// <summary>
    /// Shrink progress in seconds. initFromPool sets it to 1 so no shrink runs until _tweenDown
    /// resets it to 0.
    /// </summary>
    public float m_TweenTime;
    public Vector3 m_TweenTo;
    public Vector3 m_StartScale;
    bool rotateCW = true;
    public float maxTime = 0.5f;

    // Use this for initialization
    void Start() {

        // Only one clip source is used, checked in order: static clip, then MovieClip, then sprite
        // sheet. Random.Range on ints excludes its maximum, so the chosen frame lies between 1 and
        // the count minus one.
        smc = gfx.GetComponent<StaticMovieClipBehaviour>();

        if (smc) {
            this.gib_mc = smc.movieClip;
        }
        else {
            MovieClipBehaviour mc = gfx.GetComponent<MovieClipBehaviour>();
            if (mc) { 
                this.gib_mc = gfx.GetComponent<MovieClipBehaviour>().movieClip;
            }
            else {
                SpriteSheetMovieClipBehaviour ssmc = gfx.GetComponent<SpriteSheetMovieClipBehaviour>();
                if (ssmc) {
                    ssmc.spriteSheet.setFrame(Random.Range(1, ssmc.spriteSheet.frames.Count));
                    ssmc.spriteSheet.stop();
                }
            }
        }
        if (this.gib_mc != null) {
            this.gib_mc.gotoAndStop(Random.Range(1, this.gib_mc.totalFrames));
        }

        this.initFromPool();
    }

    // Update is called once per frame
    void Update() {
        // Pins the graphic's world y to 1 every frame, whatever height physics gives the root.
        Vector3 pos = this.gfx.transform.position;
        pos.y = 1;
        this.gfx.transform.position = pos;
    }

    /// <summary>
    /// Torque starts at 1 minus a random decay of 0.01–0.09 and drops by that decay each frame
    /// until it reaches zero. With a decay of 0.05 this lasts about 20 frames.
    /// </summary>
    IEnumerator Rotate() {
        float rotateDecay = Random.Range(0.01f, 0.09f);
        float rotateDuration = 1f;
        while (rotateDuration > 0) {
            rotateDuration -= rotateDecay;
            if (rotateCW) {
                rigidbody.AddRelativeTorque(Vector3.up * rotateDuration);
            }
            else {
                rigidbody.AddRelativeTorque(Vector3.up * -rotateDuration);
            }

            

            yield return null;
        }
    }

    void Awake() {
        // Scales are captured before anything changes them. The root's scale is kept for the pool
        // restore, and gfx's scale is the size the shrink starts from and the size initFromPool
        // resets to.
        this.gfx = this.transform.FindChild("gfx").gameObject;
        this.m_PoolRestoreScale = gameObject.transform.localScale;
        this.m_StartScale = this.gfx.transform.localScale;
    }

    void FixedUpdate() {
        // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so both timers
        // advance once per physics tick.
        float elapsed = Time.deltaTime;
        
        totalTime += elapsed;
        // done makes the lifetime check fire once per use, and the shrink begins on the following
        // tick. With m_MaxTime 2, the tick that passes 2 s resets m_TweenTime, and about one
        // second of ticks later the gib is released.
        if ( !done && this.totalTime > this.m_MaxTime) {
			done = true;
            this._tweenDown();
        }
        else if ( this.m_TweenTime < 1) {
            this.m_TweenTime += elapsed;
            // Release happens on the tick that reaches 1, without a final lerp, so the last scale
            // drawn is slightly above zero.
            if (this.m_TweenTime >= 1) {
                this.releaseObject();
            }
            else {
                this.gfx.transform.localScale = Vector3.Lerp(this.m_StartScale, this.m_TweenTo, this.m_TweenTime);
            }
        }
            
    }

    void _tweenDown() {
        this.m_TweenTime = 0;
        this.m_TweenTo = Vector3.zero;
    }

    public void releaseObject() {
        // Same teardown as ExplosionBehaivour.releaseObject, but parked at -1000. initFromPool
        // re-enables what is switched off here.
        PrefabPoolBehaivour.instance.releaseObject(this.gameObject);
        this.gameObject.GetComponent<GibBehaivour>().enabled = false;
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
        this.transform.position = new Vector3(-1000, -1000, -1000);
    }

    /// <summary>
    /// Entry point for reuse. It repeats all of initFromPool, including starting another Rotate
    /// coroutine.
    /// </summary>
    public void OnPoolEnable() {
        this.initFromPool();
    }

    public void initFromPool() {

        GameObject gibObj = this.gameObject;
        GibBehaivour gibBehaivour = gibObj.GetComponent<GibBehaivour>();
        gibBehaivour.enabled = true;
        MovieClipBehaviour mcb = gibObj.GetComponentInChildren<MovieClipBehaviour>();
        if (mcb) {
            mcb.enabled = true;
            mcb.movieClip.gotoAndPlay(1);
        }
        gibObj.GetComponentInChildren<MeshRenderer>().enabled = true;
        SpriteSheetMovieClipBehaviour spriteSheet = gibObj.GetComponentInChildren<SpriteSheetMovieClipBehaviour>();
        if (spriteSheet) {
            spriteSheet.enabled = true;
            spriteSheet.spriteSheet.currentFrame = 1;
            spriteSheet.spriteSheet.play();
            spriteSheet.Update();
            spriteSheet.spriteSheet.stop();
        }
        if (gibObj.collider) {
            gibObj.collider.enabled = true;
        }
        if (gibBehaivour.destroyTween != ExplosionBehaivourDestroyTween.none) {
            gibBehaivour.transform.localScale = gibBehaivour.m_PoolRestoreScale;
        }

        gibBehaivour.totalTime = 0;
        gibBehaivour.done = false;
        gibBehaivour.transform.localScale = Vector3.one;

        // Random.Range(1,3) on ints yields 1 or 2, so half the time the spin is set
        // counterclockwise.
        if (Random.Range(1,3) > 1) {
            this.rotateCW = false;
        }

        if (this.smc) {
            this.smc.renderFrame();
        }
        SpriteSheetMovieClipBehaviour ssmc = this.gfx.GetComponent<SpriteSheetMovieClipBehaviour>();
        if (ssmc) {
            ssmc.spriteSheet.setFrame(Random.Range(1, ssmc.spriteSheet.frames.Count));
            ssmc.spriteSheet.stop();
        }

        this.StartCoroutine(Rotate());

        this.m_MaxTime = this.maxTime;
        this.m_MaxTimeRand = this.maxTimeRand;
        
        // A zero in maxTime or maxTimeRand falls back to the GameConfigVO value, so 0 means "use
        // config", not "no delay". With maxTime 0, gibMinTime 3 and gibTimeRand 2, the lifetime
        // lands between 3 and 5 seconds.
        if (this.m_MaxTime == 0) {
            
            this.m_MaxTime = GameConfigVO.instance.gibMinTime;
        }
        if (this.m_MaxTimeRand == 0) {            
            this.m_MaxTimeRand = GameConfigVO.instance.gibTimeRand;
        }
                    
        if (this.m_MaxTimeRand > 0) {
            this.m_MaxTime += Random.Range(0.0f, this.m_MaxTimeRand);
        }

        if (this.randomRotation) {
            Transform t = transform.transform;
            Vector3 rotation = t.localRotation.eulerAngles;
            t.localRotation = Quaternion.Euler(rotation.x, Random.Range(0, 360), rotation.z);
        }
        

               

        this.gfx.transform.localScale = this.m_StartScale;
        // A value of 1 keeps the shrink branch of FixedUpdate idle until the lifetime runs out.
        this.m_TweenTime = 1;
    }
    
}
