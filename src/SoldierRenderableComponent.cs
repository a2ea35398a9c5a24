/*
 * Renders an animated soldier from a single sprite sheet baked out of two SWF movie clips: a body
 * clip whose frames are facing angles, and an attack clip. The first time a cacheKey is seen,
 * Awake bakes idle, walk and attack animations for each angle into an AnimSpriteSheet. Later
 * instances with that key reuse its frames, key map and material but build their own mesh.
 * setBodyDirection picks the facing frame, and setAnimPrefixId or movement picks the animation.
 * Update joins the two into a lookup key, switches the playing animation when marked dirty, and
 * advances frames on a timer.
 */
using pumpkin.display;
using pumpkin.swf;
using System.Collections.Generic;
using UnityEngine;

/*
 * this component renders everything in a single sprite sheet
 */
[ExecuteInEditMode()]
public class SoldierRenderableComponent : MonoBehaviour
{
    /// <summary>
    /// Static cache keyed by cacheKey; the instance that bakes a key owns the sheet and its
    /// material, and later instances copy from it.
    /// </summary>
    public static Dictionary<string, AnimSpriteSheet> sharedSpriteSheets = new Dictionary<string, AnimSpriteSheet> ();
    public int fps = 24;
    public static int ANIM_IDLE = 0;
    public static int ANIM_WALK = 1;
    public static int ANIM_ATTACK = 2;
    public static Dictionary<string, int> animNameMappings = new Dictionary<string, int> ()
    {
        {"walk", ANIM_WALK},
        {"attack", ANIM_ATTACK}
    };
    public string cacheKey = string.Empty;
    public Sprite m_SwfRenderable;
    public string m_LinkageUrl;
    public MovieClip m_body;
    public MovieClip m_attack;
    public string m_bodyUrl;
    public string m_attackUrl;
    public int m_offsetBodyX;
    public int m_offsetBodyY;
    /// <summary>
    /// Set whenever facing or animation changes, and cleared in Update only once a facing frame is
    /// known. Starts true so the first Update applies an animation.
    /// </summary>
    public bool animDirty = true;
    public Vector2 drawScale = Vector2.one;
    public int m_lastAnimId = -1;
    /// <summary>
    /// Lets setBodyDirection skip repeated angles; -1 forces the next call through. It starts at 0,
    /// so a first call with exactly 0 returns at once.
    /// </summary>
    public float m_lastAngle;
    /// <summary>
    /// Facing frame 1 to 4 once set (1 up, 2 left, 3 down, 4 right by setBodyDirection); while -1,
    /// Update cannot switch animations.
    /// </summary>
    public int m_TargetAngleFrameId = -1;
    public string m_lastAnimPrefix;
    public AnimSpriteSheet spriteSheet;

    //local vars
    private double lastInterval;
    private double updateInterval;
    /// <summary>
    /// Current ANIM_* id, used as a bit position in the animIdMap key.
    /// </summary>
    public int animPrefixId;
    /// <summary>
    /// Key layout is angleFrame &lt;&lt; 8 | 1 &lt;&lt; animId, e.g. angle 3 walking gives 3
    /// &lt;&lt; 8 | 1 &lt;&lt; 1 = 770. Shared per cacheKey, so each sheet has its own map.
    /// </summary>
    private Dictionary<int, int> animIdMap = new Dictionary<int, int> ();
    private static Dictionary<string, Dictionary<int, int>> sharedAnimIdMaps = new Dictionary<string, Dictionary<int, int>> ();

    //granular player controls
    private bool m_Started;
    public float topdownZScale;
    MeshFilter meshFilter;
    MeshRenderer meshRenderer;
    /// <summary>
    /// When above zero, both animation speed and animation choice come from how far the object
    /// moved each frame.
    /// </summary>
    public float animAutoPlayMoveSpeed;
    protected Vector3 m_AutoMoveLastPos;
    public int walkFrame;
    public float lockedAngle;
    public bool npcPanic;

    public void Awake ()
    {
        // Seconds between frame advances, two frames' worth of fps: 24 gives 2/24 ≈ 0.083 s. In
        // auto-play mode Update replaces this every frame.
        updateInterval = 2f / (float)fps;
        useGUILayout = false;
        topdownZScale = -transform.localScale.z;
        // Reuses existing mesh components or adds them, so the sheet always has a mesh to draw
        // into.
        meshFilter = (MeshFilter)gameObject.GetComponent (typeof(MeshFilter));
        if (meshFilter == null) {
            meshFilter = gameObject.AddComponent<MeshFilter> ();
        }
        meshRenderer = (MeshRenderer)gameObject.GetComponent (typeof(MeshRenderer));
        if (meshRenderer == null) {
            meshRenderer = gameObject.AddComponent<MeshRenderer> ();
        }
        spriteSheet = new AnimSpriteSheet ();

        // Bakes a new sheet when the key is new or the cached sheet has no material yet; otherwise
        // reuses the cached data.
        if (!sharedSpriteSheets.ContainsKey (cacheKey) || sharedSpriteSheets [cacheKey].lastMaterial == null) {
            sharedSpriteSheets [cacheKey] = spriteSheet;
            // Stores the same map in the shared table and in this instance, so later instances
            // with the key find it.
            sharedAnimIdMaps [cacheKey] = animIdMap = new Dictionary<int, int> ();
            m_SwfRenderable = new Sprite ();
            m_SwfRenderable.scaleX = drawScale.x;
            m_SwfRenderable.scaleY = drawScale.y;
            m_body = new MovieClip (m_bodyUrl);
            m_attack = new MovieClip (m_attackUrl);
            m_body.y = m_offsetBodyY;
            m_body.x = m_offsetBodyX;
            m_attack.y = m_offsetBodyY;
            m_attack.x = m_offsetBodyX;
            m_attack.visible = false;
            m_SwfRenderable.addChild (m_body);
            m_SwfRenderable.addChild (m_attack);

            // the uniSWF renderer wants the root element to be a stage
            Stage uniswfStage = new Stage ();
            uniswfStage.addChild (m_SwfRenderable);
            m_attack.visible = false;
            m_body.visible = true;
            // Each body frame is one facing angle, and child 1 holds that angle's clip. Frames
            // without one are logged and skipped, leaving no idle key for that angle.
            for (int i = 0; i < m_body.totalFrames; ++i) {
                m_body.setFrame (i + 1);
                MovieClipPlayer mc = m_body.getChildAt<MovieClipPlayer> (1);
                if (mc == null) {
                    Debug.Log ("Idle sprite missing at frame : " + (i + 1));
                    continue;
                }
                // Range 1 to 1 bakes only the clip's first frame, so idle is a still pose; angle 2
                // gets key 2 << 8 | 1 = 513.
                int animId = spriteSheet.addAnimFrameFromMovieClipRange ("idle_angle_" + (i + 1), uniswfStage, mc, 1, 1);
                int key = (i + 1) << 8 | 1 << ANIM_IDLE;
                animIdMap [key] = animId;
            }
            m_attack.visible = false;
            m_body.visible = true;
            for (int i = 0; i < m_body.totalFrames; ++i) {
                m_body.setFrame (i + 1);
                MovieClipPlayer mc = m_body.getChildAt<MovieClipPlayer> (1);
                if (mc == null) {
                    Debug.Log ("Walk sprite missing at frame : " + (i + 1));
                    continue;
                }
                // Same clips as idle, but baked over their full range to give the walk cycle;
                // angle 2 gets key 2 << 8 | 2 = 514.
                int animId = spriteSheet.addAnimFrameFromMovieClipRange ("walk_angle_" + (i + 1), uniswfStage, mc, 1, -1);
                int key = (i + 1) << 8 | 1 << ANIM_WALK;
                animIdMap [key] = animId;
            }

            // Attack shown and body hidden, so the stage renders only attack frames while they are
            // baked.
            m_attack.visible = true;
            m_body.visible = false;
            for (int i = 0; i < m_attack.totalFrames; ++i) {
                m_attack.setFrame (i + 1);
                MovieClipPlayer mc;
                // The attack animation may sit at child 1 or child 2; frames with neither are
                // skipped without a log.
                if (m_attack.getChildAt (1) is MovieClipPlayer) {
                    mc = (MovieClipPlayer)m_attack.getChildAt (1);
                } else if (m_attack.getChildAt (2) is MovieClipPlayer) {
                    mc = (MovieClipPlayer)m_attack.getChildAt (2);
                } else {
                    continue;
                }

                int animId = spriteSheet.addAnimFrameFromMovieClipRange ("attack_angle_" + (i + 1), uniswfStage, mc, 1, -1);
                int key = (i + 1) << 8 | 1 << ANIM_ATTACK;
                animIdMap [key] = animId;
            }

            // Generated after every animation is added, so the mesh covers all frames.
            spriteSheet.generateMesh ();
            meshFilter.mesh = spriteSheet.mesh;
            meshRenderer.material = spriteSheet.lastMaterial;
        } else {
            AnimSpriteSheet sharedSheet = sharedSpriteSheets [cacheKey];
            animIdMap = sharedAnimIdMaps [cacheKey];
            // Takes the cached sheet's frame and animation data; only the mesh is built per
            // instance, so each soldier can show its own frame.
            spriteSheet.frames = sharedSheet.frames;
            spriteSheet.anims = sharedSheet.anims;

            spriteSheet.animNameMap = sharedSheet.animNameMap;
            spriteSheet.maxIndexMap = sharedSheet.maxIndexMap;
            spriteSheet.generateMesh ();

            meshFilter.mesh = spriteSheet.mesh;
            meshRenderer.material = sharedSheet.lastMaterial;
        }

        //side up because m_TargetAngleFrameId = 1;
        m_TargetAngleFrameId = 1;

        // animPrefixId starts at 0, which equals ANIM_IDLE, so this call leaves the dirty flag as
        // it is.
        setAnimPrefixId (ANIM_IDLE);
        // Update does nothing until this is set.
        m_Started = true;

        m_AutoMoveLastPos = transform.position;
    }

    /// <summary>
    /// Only forces a refresh and leaves animPrefixId alone, so the attack shows only if ANIM_ATTACK
    /// is selected elsewhere.
    /// </summary>
    public void charAttacking ()
    {
        //force the animation to update back
        m_lastAngle = -1;
        animDirty = true;
    }

    public void charNotAttacking ()
    {
        // Sets idle directly rather than through setAnimPrefixId, then forces the refresh.
        animPrefixId = ANIM_IDLE;
        //force the animation to update back
        m_lastAngle = -1;
        animDirty = true;
    }

    public void setAnimPrefixId (int id)
    {
        // Only a real change marks the animation dirty, so calling this every frame does not
        // restart it.
        if (id != animPrefixId) {
            animPrefixId = id;
            animDirty = true;
        }
    }

    public void Update ()
    {
        if (!m_Started)
            return;
        if (animAutoPlayMoveSpeed > 0) {
            float dist;
            dist = (m_AutoMoveLastPos - transform.position).magnitude;
            float framesWithin10Seconds = dist * animAutoPlayMoveSpeed;
            framesWithin10Seconds = fps * framesWithin10Seconds;
            // Frame rate follows distance moved: dist 0.05, speed 2 and fps 24 give 2 / 2.4 ≈ 0.83
            // s. With no movement the divisor is zero, the interval becomes infinite and frames
            // stop advancing.
            updateInterval = 2f / framesWithin10Seconds;
            // More than 0.01 units per frame counts as walking; npcPanic forces attack whether
            // moving or not.
            if (dist > 0.01F) {
                if (npcPanic) {
                    setAnimPrefixId (ANIM_ATTACK);
                } else {
                    setAnimPrefixId (ANIM_WALK);
                }
            } else {
                if (npcPanic) {
                    setAnimPrefixId (ANIM_ATTACK);
                } else {
                    setAnimPrefixId (ANIM_IDLE);
                }
            }
            if (animDirty) {
                if (m_TargetAngleFrameId != -1) {
                    animDirty = false;
                    int anId = (m_TargetAngleFrameId << 8 | 1 << animPrefixId);
                    // Saves the frame index around playAnim, so a turn or animation switch
                    // continues the cycle at the same position instead of restarting.
                    int c = spriteSheet.currentFrameId;
                    if (animIdMap.ContainsKey (anId)) {
                        m_lastAnimId = spriteSheet.playAnim (animIdMap [anId]);
                        spriteSheet.currentFrameId = c;
                    }
                    // Draws right away rather than waiting for the next timer tick.
                    spriteSheet.mesh.RecalculateBounds ();
                    spriteSheet.renderFrame ();
                }
            }
            float time = Time.realtimeSinceStartup;

            if (time > lastInterval + updateInterval) {
                spriteSheet.frameUpdate ();
                lastInterval = time;
                // Marks dirty after each advance, so the next frame re-applies the current facing
                // and animation.
                animDirty = true;
            }
            m_AutoMoveLastPos = transform.position;
            if (spriteSheet != null) {
                spriteSheet.mesh.RecalculateBounds ();
            }
        } else {
            // Fixed-rate mode: animation changes wait for a timer tick, and playAnim's own start
            // frame is kept.
            float time = Time.realtimeSinceStartup;
            if (time > lastInterval + updateInterval) {
                if (animDirty) {
                    if (m_TargetAngleFrameId != -1) {
                        animDirty = false;
                        int anId = (m_TargetAngleFrameId << 8 | 1 << animPrefixId);
                        if (animIdMap.ContainsKey (anId)) {
                            m_lastAnimId = spriteSheet.playAnim (animIdMap [anId]);
                        }
                    }
                }
                if (spriteSheet != null) {
                    spriteSheet.mesh.RecalculateBounds ();
                    spriteSheet.frameUpdate ();
                }
                lastInterval = time;
            }
        }
    }

    /// <summary>
    /// Buckets a degree angle into four facing frames and snaps lockedAngle to that axis: 100 gives
    /// frame 1 and 90, and 200 gives frame 2 and 180.
    /// </summary>
    public void setBodyDirection (float normAngle)
    {
        if (m_lastAngle == normAngle) {
            return;
        }
        m_lastAngle = normAngle;
        float theta = normAngle;
        int newMcAngle = -1;

        if (theta >= 0 && theta < 22.5f) {
            newMcAngle = 4;
            lockedAngle = 0f;
        } else if (theta >= 337 && theta <= 361) {
            newMcAngle = 4;
            lockedAngle = 0f;
        } else if (theta > 22.5f && theta < 67.5f) {   //UP 90
            newMcAngle = 1;
            lockedAngle = 90f;
        } else if (theta > 67.5f && theta < 112.5f) {  //UP 90
            newMcAngle = 1;
            lockedAngle = 90f;
        } else if (theta > 112.5f && theta < 157.5f) {
            newMcAngle = 2;
            lockedAngle = 180f;
        } else if (theta > 157.5f && theta < 202.5f) { //LEFT 180
            newMcAngle = 2;
            lockedAngle = 180f;
        } else if (theta > 202.5f && theta < 247.5f) {
            newMcAngle = 2;
            lockedAngle = 180f;
        } else if (theta > 247.5f && theta < 292.5f) { //DOWN 270
            newMcAngle = 3;
            lockedAngle = 270f;
        } else if (theta > 292.5f && theta < 337.5f) {
            newMcAngle = 3;
            lockedAngle = 270f;
        } else {
            newMcAngle = m_TargetAngleFrameId;
        }
        if (m_TargetAngleFrameId != newMcAngle) {
            animDirty = true;
        }
        m_TargetAngleFrameId = newMcAngle;
    }

    public float getLastAngle ()
    {
        // Returns -1 after charAttacking or charNotAttacking until the next direction is set.
        return m_lastAngle;
    }
}
