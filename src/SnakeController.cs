/*
 * Steers the player's snake of zombies, led by currentHead, and handles what happens when it loses
 * a life. Update turns a fresh swipe, or otherwise the joystick or keyboard axes, into a heading
 * along X or Z. FixedUpdate then pushes the head's rigidbody along that heading on every physics
 * step. OnLifeLost lets listeners cancel a lost life, then tries a fixed chain of saves and
 * reports to analytics; on game over it destroys the segments and shows the end screen. Coroutines
 * started in OnAppReady spread work across frames: one queued civilian kill at a time, zombie and
 * civilian animation stepping, staggered collider enabling and random civilian barks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.core;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.tweener;
using pumpkin.utils;
using pumpkin.core.net;
using pumpkin.core.text;
using pumpkin.analytics;

public class SnakeController : PausableMonoBehaviour
{
    /// <summary>
    /// Listeners receive EVT_LIFELOST, which they may cancel so the lost life is ignored, and
    /// EVT_CIVILIAN_COLLECTED.
    /// </summary>
    public EventDispatcher eventDispatcher = new EventDispatcher();
    /// <summary>
    /// The current heading in the XZ plane. Update sets one axis to 1 or -1 and the other to 0, so
    /// the snake moves only straight along X or Z.
    /// </summary>
    public Vector3 m_PlayerMoveVec;
    /// <summary>
    /// Direction and countdown for a pending turn set by setNextMoveDeflection. Any player input
    /// zeroes the countdown, which cancels the turn.
    /// </summary>
    public Vector3 m_NextDeflectPlayerMoveVec;
    public float m_NextDeflectPlayerTime;
    /// <summary>
    /// A per-axis mask: a zero x or z clears that axis of the heading every frame. If both x and z
    /// are zero, the filter is off. The default of one allows every direction.
    /// </summary>
    public Vector3 m_AllowDirFilter = Vector3.one;
    /// <summary>
    /// Spare lives, spent one at a time by the extra-zombie save in OnLifeLost. Awake resets it to
    /// 0.
    /// </summary>
    public float zombieLives;

    static private SnakeController _instance;

    public SwipeController swipeController;
    private MovieClip charMc;
    public float moveSpeed = 100;
    public GameObject boundsObject;

    public float wrapBorder = 1;


    public int objectiveCount = 0;
    public int objectiveCountTotal = 10;
    public int zombieCount = 0;

    private bool takingDamage;
    private ZombieFollow m_ZombieFollow;

    private int dirXOffset , dirZOffset  = 0;


    public GridTile[][] levelGrid;
    public int col, row;
    public ZombieDroneBehaviour currentHead;

    /// <summary>
    /// A first-in, first-out queue filled by pushCivCollision and drained one kill at a time by
    /// SnakeCivContactUpdater.
    /// </summary>
    public List<KillCivilianEvent> civDeathEventQueue = new List<KillCivilianEvent>();

    public bool enableBulletTime = true;
    /// <summary>
    /// Stops bullet time runs from overlapping. It is set when a run starts and cleared only after
    /// the time scale has ramped back to 1.
    /// </summary>
    public bool isSelfCollideBulletTime = false;

    public bool playerInputEnabled = true;
    public bool playerControllerByAI = false;
    public bool perkShashThroughDestrucables = false;
    /// <summary>
    /// Counts saves made by the early-level bad-gesture rule in OnLifeLost, which applies only
    /// while this is 0.
    /// </summary>
    public int invalidGestureDeathCount = 0;

    /// <summary>
    /// Level time when the invalid-move cue was last shown, so the cue appears at most once every 2
    /// seconds.
    /// </summary>
    protected float m_LastInvalidMoveTime = 0;

    /// <summary>
    /// Once setForceZombieQueueEnabledCollider has set this, queueEnableZombieColliderQueue enables
    /// colliders at once instead of queuing them.
    /// </summary>
    public bool forceZombieQueueEnabledCollider = false;
    public List<GameObject> enableColliderQueue = new List<GameObject>();

    public int perkPickupLuckMultiplier = 1;
    public int perkPickupAmtMultiplier = 1;

    public bool gameStarted = false;
    /// <summary>
    /// The previous frame's raw joystick reading, compared each frame to find which axis changed.
    /// </summary>
    public Vector2 m_LastJoyVec;
    /// <summary>
    /// Whether the latest processed input was valid. The invalid-move cue toggles only when this
    /// changes, and OnLifeLost reads it for the bad-gesture save.
    /// </summary>
    public bool lastGestureMoveWasValue = true;

    public bool isGameOver = false;

    /// <summary>
    /// Bookkeeping for lagDetectCanDie: the level time of its last check, and below, how many
    /// deaths it has skipped.
    /// </summary>
    private float m_LastGestureLastSave = 0;
    private int m_LagGestureSaveCount = 0;
    private float m_NextRandomBarkTime = 0;

    public bool enableRandomCivilianBarks = true;

    /// <summary>
    /// Time at which the X axis (index 0) and the Y axis (index 1) last took a new non-zero value.
    /// When both axes are held, the more recent one wins.
    /// </summary>
    public float[] m_AxisTimes = new float[2];

    /// <summary>
    /// The first access searches the scene with FindObjectOfType and caches the result. It stays
    /// null while no SnakeController exists, and a null result is searched for again on the next
    /// access.
    /// </summary>
    static public SnakeController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (SnakeController)FindObjectOfType(typeof(SnakeController));
            }
            return _instance;
        }
    }

    private void Awake()
    {
        zombieLives = 0;
    }

    /// <summary>
    /// Starts coroutines that run for the life of the component. Zombie animation is split into
    /// three index ranges: 0 alone every frame, 1 to 7 depending on the config flag, and 8 up to
    /// 1023 at one zombie per frame.
    /// </summary>
    private void OnAppReady()
    {

        // OnDeathExplodeWait needs this later to destroy the segments.
        m_ZombieFollow = GetComponent<ZombieFollow>();

        StartCoroutine(SnakeCivContactUpdater());
        StartCoroutine(zombieAnimUpdater(0, 1, false));
        StartCoroutine(zombieAnimUpdater(1, 8, GameConfigVO.instance.animYieldPerZombie));
        StartCoroutine(zombieAnimUpdater(8, 1024, true));
        
        StartCoroutine(civAnimUpdater());
        StartCoroutine(zombieColliderEnabled());
        startRandomShouts();
    }

    private void Update()
    {
        // Without a head there is nothing to steer, so input is not read at all.
        if (currentHead == null)
            return;


        if (playerInputEnabled)
        {
            bool inputGiven = false;
            bool validMove = true;

            // Each swipe is used once. triggerUsed marks it, so later frames fall through to the
            // axis branch until a new swipe fires.
            if (swipeController.triggered && !swipeController.triggerUsed)
            {
                swipeController.triggerUsed = true;
                //do swipe input
                inputGiven = true;

                m_TriggerSwipeTouchCount = swipeController.touchCount;


                // While taking damage, the input still counts as given, so it cancels a pending
                // deflection, but the heading is left unchanged.
                if (!takingDamage)
                {
                    // Angles map to up (45 to 135), down (225 to 315), right (below 45 or above
                    // 315) and left (135 to 225). A turn is allowed only across the current axis:
                    // reversing is invalid, and repeating the current direction is valid but
                    // changes nothing. For example, moving right and swiping at 90 turns the snake
                    // up. An angle of exactly 45, 135, 225 or 315 matches no branch.
                    if (swipeController.angle < 135 && swipeController.angle > 45)
                    {

                        if (m_PlayerMoveVec.z == 0)
                        {
                            m_PlayerMoveVec.x = 0;
                            m_PlayerMoveVec.z = 1;
                        }
                        else if (m_PlayerMoveVec.z == -1)
                        {
                            //not valid input
                            validMove = false;
                        }
                    }
                    else if (swipeController.angle > 225 && swipeController.angle < 315)
                    {
                        if (m_PlayerMoveVec.z == 0)
                        {
                            m_PlayerMoveVec.x = 0;
                            m_PlayerMoveVec.z = -1;

                        }
                        else if (m_PlayerMoveVec.z == 1)
                        {
                            //not valid input
                            validMove = false;
                        }
                    }
                    else if (swipeController.angle < 45 || swipeController.angle > 315)
                    {
                        if (m_PlayerMoveVec.x == 0)
                        {
                            m_PlayerMoveVec.x = 1;
                            m_PlayerMoveVec.z = 0;

                        }
                        else if (m_PlayerMoveVec.x == -1)
                        {
                            //not valid input
                            validMove = false;
                        }
                    }
                    else if (swipeController.angle > 135 && swipeController.angle < 225)
                    {
                        if (m_PlayerMoveVec.x == 0)
                        {
                            m_PlayerMoveVec.x = -1;
                            m_PlayerMoveVec.z = 0;

                        }
                        else if (m_PlayerMoveVec.x == 1)
                        {
                            //not valid input
                            validMove = false;
                        }
                    }
                }
            }
            else
            {
                //player can chang dir
                if (PumpkinInputManager.instance.GetStartDown(0))
                {
                    // The start button requests a pause only when a HUD exists, and axis input is
                    // still read in this same frame.
                    if (HUD.instance != null)
                        HUD.instance.requestGamePause();

                }
               


                // The axes are read only on frames without a fresh swipe.
                Vector2 vjoy = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
                c_joyVec = vjoy;

                // Records when each axis takes a new non-zero value, so a newer press overrides an
                // axis that is still held.
                if(vjoy.x != 0 && m_LastJoyVec.x != vjoy.x)
                {
                    
                    m_AxisTimes[0] = Time.time;
                }

                if(vjoy.y != 0 && m_LastJoyVec.y != vjoy.y)
                {
                    
                    m_AxisTimes[1] = Time.time;
                }

                m_LastJoyVec = vjoy;

                // When both axes are held, only the most recently changed one is kept. For
                // example, holding right since 1.0 s and pressing up at 1.5 s gives times {1.0,
                // 1.5}, so x is dropped and the snake turns up. Equal times also drop x.
                if (vjoy.x != 0 && vjoy.y != 0)
                {
                    if (m_AxisTimes[0] > m_AxisTimes[1])
                    {
                        vjoy.y = 0;
                    }
                    else
                    {
                        vjoy.x = 0;
                    }
                }

                float amtx = vjoy.x;
                float amty = vjoy.y;

                
                if (!(amtx == 0 && amty == 0))
                {
                    inputGiven = true;

                    if (!takingDamage)
                    {

                        // Uses the same turn rules as the swipe branch. After the reduction above,
                        // at most one axis is non-zero.
                        if (amtx > 0)
                        {

                            if (m_PlayerMoveVec.x == 0)
                            {
                                m_PlayerMoveVec.x = 1;
                                m_PlayerMoveVec.z = 0;
                            }
                            else if (m_PlayerMoveVec.x == -1)
                            {
                                //not valid input
                                validMove = false;
                            }

                        }
                        else if (amtx < 0)
                        {


                            if (m_PlayerMoveVec.x == 0)
                            {
                                m_PlayerMoveVec.x = -1;
                                m_PlayerMoveVec.z = 0;

                            }
                            else if (m_PlayerMoveVec.x == 1)
                            {
                                //not valid input
                                validMove = false;
                            }
                            
                        }

                        if (amty > 0)
                        {

                            if (m_PlayerMoveVec.z == 0)
                            {
                                m_PlayerMoveVec.x = 0;
                                m_PlayerMoveVec.z = 1;
                            }
                            else if (m_PlayerMoveVec.z == -1)
                            {
                                //not valid input
                                validMove = false;
                            }
                        }
                        else if (amty < 0)
                        {

                            if (m_PlayerMoveVec.z == 0)
                            {
                                m_PlayerMoveVec.x = 0;
                                m_PlayerMoveVec.z = -1;

                            }
                            else if (m_PlayerMoveVec.z == 1)
                            {
                                //not valid input
                                validMove = false;
                            }
                            
                        }

                        
                    }

                }

                
            }

            // Any input cancels a pending deflection. The cue is shown or hidden only when
            // validity flips, so repeated invalid inputs do not resend it.
            if (inputGiven)
            {
                m_NextDeflectPlayerTime = 0;

                if (validMove != lastGestureMoveWasValue)
                {
                    lastGestureMoveWasValue = validMove;

                    if (!validMove)
                    {
                        // The cue shows at most every 2 seconds. If it is suppressed, the validity
                        // flag has still flipped, so the cue waits for the next change from valid
                        // to invalid.
                        if (Time.timeSinceLevelLoad - m_LastInvalidMoveTime > 2f)
                        {
                            m_LastInvalidMoveTime = Time.timeSinceLevelLoad;
                            // GameObject.Find returns null when no active object named XAnim
                            // exists, and the SendMessage call then throws.
                            GameObject.Find("XAnim").SendMessage("ShowNoTweenIn");
                        }
                    }
                    else
                    {
                        GameObject.Find("XAnim").SendMessage("OnHide");
                    }
                }
            }
            else if (m_NextDeflectPlayerTime > 0)
            {
                // The countdown runs only on frames without input and uses scaled delta time, so
                // bullet time stretches it. A timeout of 1 at time scale 0.3 lasts about 3.3 real
                // seconds.
                m_NextDeflectPlayerTime -= Time.deltaTime;

                if (m_NextDeflectPlayerTime <= 0)
                {
                    m_NextDeflectPlayerTime = 0;
                    m_PlayerMoveVec = m_NextDeflectPlayerMoveVec;
                }
            }

        }

        // The filter applies even while input is disabled. For example, (1,0,0) keeps a move along
        // X, but a move along Z is zeroed and the head stops pushing.
        if (m_AllowDirFilter.x != 0 || m_AllowDirFilter.z != 0)
        {
            if (m_PlayerMoveVec.x != 0 && m_AllowDirFilter.x == 0)
            {
                m_PlayerMoveVec.x = 0;
            }

            if (m_PlayerMoveVec.z != 0 && m_AllowDirFilter.z == 0)
            {
                m_PlayerMoveVec.z = 0;
            }
        }
 

    }

    /// <summary>
    /// Raw axes read this frame, before the both-axes reduction.
    /// </summary>
    private Vector2 c_joyVec;

    /// <summary>
    /// Applies the heading as a velocity change on each physics step. With moveSpeed 100 and a
    /// fixedDeltaTime of 0.02, that adds 2 units per second of velocity per step. In death splat
    /// mode the push applies whatever the input flags are, and it applies twice when input is also
    /// enabled.
    /// </summary>
    private void FixedUpdate()
    {


        if (currentHead == null)
            return;

        float ts = Time.fixedDeltaTime;

        if (playerInputEnabled || playerControllerByAI)
        {

            if (m_PlayerMoveVec.sqrMagnitude > 0)
                currentHead.rigidbody.AddForce(m_PlayerMoveVec * moveSpeed * ts * 1, ForceMode.VelocityChange);

        }

        if (ZombieFollow.instance.snakeDeathSplatmode)
            currentHead.rigidbody.AddForce(m_PlayerMoveVec * moveSpeed * ts * 1, ForceMode.VelocityChange);


        // The animation angle follows the heading even on steps where no force was applied.
        currentHead.SetAnimAngleFromMoveVec(m_PlayerMoveVec);

    }

    /// <summary>
    /// Arms a delayed turn: if no input arrives for inputTimeout seconds of scaled time, Update
    /// replaces the heading with dir. A new call restarts the countdown.
    /// </summary>
    public void setNextMoveDeflection(Vector3 dir , float inputTimeout = 1)//timeout after 1 seconds
    {
        m_NextDeflectPlayerTime = inputTimeout;//timeout after 1 seconds
        m_NextDeflectPlayerMoveVec = dir;
    }

    private void restoreInputOnDamage()
    {
        takingDamage = false;
    }

    private void OnDie()
    {
        Debug.Log("Dead");
    }

    public void AddObjectiveCount(int cnt)
    {
        objectiveCount += cnt;
    }


    /// <summary>
    /// Sends ResetHead to the components on this GameObject, without an error if none of them
    /// handles it.
    /// </summary>
    public void ResetSnakeHead()
    {
        SendMessage("ResetHead", SendMessageOptions.DontRequireReceiver);
    }


    //general slowmo attemp
    public void SetSelectCollideBulletTime(float duration = 1)
    {
        // Ignored when bullet time is switched off or a run is already active, so saves in quick
        // succession do not stack.
        if (!enableBulletTime)
            return;

        if (isSelfCollideBulletTime)
            return;

        isSelfCollideBulletTime = true;

        // StartCoroutine runs the coroutine up to its first yield before returning. The coroutine
        // therefore records the time scale from before the 0.2 set on the next line as its ramp
        // start.
        StartCoroutine(OnSelfCollideBulletTime(duration));

        setTimeScale(0.2f);
    }

    /// <summary>
    /// Eases the time scale from its start value to 0.3, holds it for duration seconds of scaled
    /// time, then eases it back to 1. Meanwhile the camera zooms to 0.8 of its default ortho size.
    /// Each ramp adds 5 × fixedDeltaTime to t per frame, about 10 frames with 0.02; fixedDeltaTime
    /// is not scaled, so ramp length is the same at any speed. Starting from 1, the first frame
    /// sets about 0.93 (t = 0.1), replacing the immediate 0.2.
    /// </summary>
    IEnumerator OnSelfCollideBulletTime( float duration)
    {
        Camera targetCamera = Camera.main;
        float restoreOthoScale = targetCamera.orthographicSize;
        float zoomSpeed = 0.5f;

        float bulletSpeed = 5f;
        float bulletTimeScale = 0.3f;

        float startTimeScale =  Time.timeScale;
        float t = 0;
        float t2 = 0;

        CameraFollowBehaivour.instance.setTargetOrtho(CameraFollowBehaivour.instance.defaultOrtho * 0.8f);

        while (true)
        {
            yield return new WaitForEndOfFrame();

            t += bulletSpeed * Time.fixedDeltaTime;

            if (t > 1)
                t = 1;

            setTimeScale(Mathf.Lerp(startTimeScale, bulletTimeScale, t));

            if (t >= 1)
                break;
        }

        // WaitForSeconds uses scaled time, so at 0.3 a duration of 1 lasts about 3.3 real seconds.
        yield return new WaitForSeconds(1f * duration);

        CameraFollowBehaivour.instance.restoreOrhto();
        

     
        // The ramp back starts from the current scale, which is 0.3 unless something else has
        // changed it.
        startTimeScale = Time.timeScale;

        float startOrhto = targetCamera.orthographicSize;

        t2 = t = 0;
        while (true)
        {
            yield return new WaitForEndOfFrame();

            t += bulletSpeed * Time.fixedDeltaTime;

            if (t > 1)
                t = 1;


            setTimeScale( Mathf.Lerp(startTimeScale, 1f, t));



            if (t >= 1)
                break;
        }

        CameraFollowBehaivour.instance.restoreOrhto();

        // Cleared last, so a new bullet time can start only once the speed is back to 1.
        isSelfCollideBulletTime = false;
    }

    /// <summary>
    /// Mirrors Time.timeScale, but stays in step with it only through setTimeScale.
    /// </summary>
    public float gameTimeScale = 1;

    public void setTimeScale(float t)
    {
        Time.timeScale = t;
        gameTimeScale = t;
    }

    /// <summary>
    /// Set by setNoDeathForSeconds and cleared by OnNoDeathExpire. OnLifeLost treats it as one of
    /// its saves.
    /// </summary>
    private bool _hasNoDeathForXSeconds = false;
    /**
     * This code very often invalidly "SAVES" you from loosing a life
     * at low speeds
     * */
    public bool lagDetectCanDie(DamageInfo damageInfo)
    {
        // Returning false skips the death. Once four deaths have been skipped (a count above 3),
        // every later call returns true.
        if (m_LagGestureSaveCount > 3)
            return true;

        // Runs only while a touch is down and more than 1 level-second has passed since the last
        // check. The check time updates even when no save results.
        if(swipeController.touchDown &&  ((Time.timeSinceLevelLoad - m_LastGestureLastSave) > 1f))
        {
            m_LastGestureLastSave = Time.timeSinceLevelLoad;

            if (damageInfo.hitNormal.sqrMagnitude > 0)
            {
                // Skips the death only when the hit normal points exactly against the swipe
                // direction, a dot product of -1, for example normal (0,0,-1) with swipe (0,0,1).
                // A skip also starts bullet time.
                float hitSwipeDot = Vector3.Dot(damageInfo.hitNormal, swipeController.swipeDPadVector);

                UnityEngine.Debug.Log("averageDir=" + swipeController.swipeDPadVector + ", " + hitSwipeDot);

                if (hitSwipeDot == -1)
                {
                    UnityEngine.Debug.LogWarning("Ignoring death, player swiped last sec");

                    m_LagGestureSaveCount++;
                    SetSelectCollideBulletTime();
                    return false;
                }
            }
        }
        return true;
    }

    public void OnLifeLost(DamageInfo damageInfo)
    {
        // Records which save spared the player, for analytics. It stays empty on a real game over.
        string saveReason = string.Empty;

        // A life lost before the game starts is ignored entirely, with no event and no analytics.
        if (!gameStarted)
            return;

        {
            CEvent e = new CEvent(GameConstants.EVT_LIFELOST);
            eventDispatcher.dispatchEvent(e);
            // A listener that cancels EVT_LIFELOST stops processing here, before any save is used.
            if (e.isCancelled())
                return;
        }

        // Saves are tried in order: the bomb-proof shield against mines, an extra zombie life, the
        // no-death timer, then a one-time save for bad gestures on early levels. Each save is
        // tried only if no earlier one has spared the player.
        bool gameOver = true;

        List<PerkBehaviour> perks = PerkManagerBehaviour.instance.perks;
        for (int i = 0; i < perks.Count; ++i)
        {
            PerkBehaviour perk = perks[i];
            // The shield is consumed only when a death-preventing perk is active, a BombProofPerk
            // is found and the cause object has a MineBehaivour.
            if (perk.preventDeath == true && perk.activated == true)
            {
                BombProofPerk shieldPerk = PerkManagerBehaviour.instance.GetPerk<BombProofPerk>();
                if (shieldPerk && damageInfo.causeObject && (damageInfo.causeObject.GetComponent<MineBehaivour>() ))
                {
                    shieldPerk.OnPerkAutoConsumed();
                    shieldPerk.useAndexpire();
                    gameOver = false;
                    saveReason = "bomb_proof";
                    
                }
            }
        }

        // Needs both spare zombieLives and an ExtraZombiePerk whose life is still unused.
        if (gameOver && zombieLives > 0)
        {
            ExtraZombiePerk z = PerkManagerBehaviour.instance.GetPerk<ExtraZombiePerk>();
            if (z && z.lifeUsed == false)
            {
                z.OnPerkAutoConsumed();
                z.useAndexpire();
                zombieLives -= 1;
                gameOver = false;
                saveReason = "extra_live";
                Debug.Log("Extra life saved player");
                SetSelectCollideBulletTime();
            }
        }

        if (gameOver && hasNoDeathForXSeconds())
        {
            UnityEngine.Debug.Log("No kill timer saved player");
            saveReason = "no_kill_timer";
            gameOver = false;
        }
        // Applies once per controller, while invalidGestureDeathCount is 0. It requires that the
        // last input was invalid, the level is at town level index 2 or lower in town id 0, and
        // the level is not survival.
        if(gameOver && !lastGestureMoveWasValue 
           && HUD.instance.m_LevelInfo.townLevelIndex <= 2
           && HUD.instance.m_LevelInfo.parentTown.townId == 0 && invalidGestureDeathCount == 0
           && !HUD.instance.m_LevelInfo.isSurvival)
        {
            invalidGestureDeathCount++;
            
            HUD.instance.addGenericConfirmText("ID_HUD_EXTRA_LIFE_1", Color.red);
            SetSelectCollideBulletTime();
            saveReason = "min_level_bad_gestures";
            gameOver = false;
        }

        // Performance stats are optional: perfStats stays null when there is no monitor or no
        // current stats.
        GamePerfStats perf = null;
        Dictionary<string, object> perfHash = null;

        if( GamePerformanceMonitorBehaviour.instance)
        {
            perf = GamePerformanceMonitorBehaviour.instance.currentStats;
            if(perf != null)
            {
                perfHash = perf.toHash();
            }
        }

        // Tracked for every life loss that reaches this point, whether or not a save spared the
        // player.
        Analytics.track(GameConstants.TRACK_ZOMBIE_DEATH, CoreApplication.Hash(
            "gameOver", gameOver,
            "saveReason", saveReason,
            "perfStats", perfHash,
            "n", damageInfo.hitNormal.ToString(),
            "p", damageInfo.position.ToString(),
            "c", ""+damageInfo.causeObject
        ));

        // Only a real game over sets isGameOver and starts the teardown. A save leaves play
        // running.
        if (gameOver)
        {
            isGameOver = true;

            HUD.instance.addGenericConfirmText("ID_HUD_AAAAAAAAAAAAAGH_1", Color.red);

            StartCoroutine(OnDeathExplodeWait());

        }

    }

    /// <summary>
    /// Disables input first so Update stops steering. It then waits until every segment is
    /// destroyed before showing the game-over text and the end screen.
    /// </summary>
    private IEnumerator OnDeathExplodeWait()
    {
        playerInputEnabled = false;

        yield return StartCoroutine( m_ZombieFollow.DestroySegments() );

        HUD.instance.addGenericConfirmText("ID_HUD_GAMEOVER_1", Color.red);

        

        OnShowLevelEndGameOver();

    }


    public void OnCivilianCollected(GameObject civObj)
    {
        eventDispatcher.dispatchEvent(new CEvent(GameConstants.EVT_CIVILIAN_COLLECTED));
    }

    private void OnShowLevelEndGameOver()
    {
        HUD.instance.showEndLevel();
    }


    /// <summary>
    /// Queues the kill. Its effects and rewards follow later, spread over frames.
    /// </summary>
    public void pushCivCollision(KillCivilianEvent killEvent)
    {
        civDeathEventQueue.Add(killEvent);
    }

    /// <summary>
    /// Takes at most one queued kill per end of frame, oldest first, and spreads its work over
    /// several more frames. The steps are blood effects, then pickups at one per frame, a panic
    /// pickup, and finally combo, ZombieFollow, the kill message and the count display. New kills
    /// wait in the queue until the current one finishes.
    /// </summary>
    IEnumerator SnakeCivContactUpdater()
    {

        GameConfigVO appConfig = GameConfigVO.instance;
        while (true)
        {

            yield return new WaitForEndOfFrame();



            if (civDeathEventQueue.Count > 0)
            {
                KillCivilianEvent killEvent = civDeathEventQueue[0];
                civDeathEventQueue.RemoveAt(0);

                // Frames 7 and 3 are swapped, so a kill with frame id 7 plays frame 3. Any other
                // frame id is used unchanged.
                int bloodFrame = killEvent.intTargetFrameID;

                if (bloodFrame == 7)
                {
                    bloodFrame = 3;
                }
                else if (bloodFrame == 3)
                {
                    bloodFrame = 7;
                }



                //spawn individual civilian blood
                if (appConfig.enableBloodExplode)
                {
                    GameObject deathExplode = ExplosionBehaivour.create("Prefabs/bloodDirectionalSplat", 0);
                    MovieClip SplatClip = deathExplode.GetComponentInChildren<MovieClipBehaviour>().movieClip;
                    SplatClip.gotoAndStop(bloodFrame);
                    MovieClip SplatClipInner = (MovieClip)SplatClip.getChildAt(0);
                    SplatClipInner.gotoAndPlay(1);

                    deathExplode.transform.position = killEvent.pos + new Vector3(0, 1, 0);

                    //bloodstain, add limit according to blood option
                    if (appConfig.maxCivBloodDecals > 0)//effects decals
                    {
                        // Picks a random stain prefab and places it half a unit back on Z from the
                        // splat.
                        String randPrefab = GameConstants.FX_BLOOD_STAIN_PREFABS[UnityEngine.Random.Range(0, GameConstants.FX_BLOOD_STAIN_PREFABS.Length)];
                        GameObject bloodStain = ExplosionBehaivour.create(randPrefab, appConfig.maxCivBloodDecals);
                        if (bloodStain != null)
                            bloodStain.transform.position = deathExplode.transform.position + new Vector3(0, 0, -0.5f);
                    }

                }//end blood spray branch

                // After this frame comes the pickup roll. Random.Range(0, 100) gives 0 to 99, and
                // spawning needs a roll of at least destroyPickupChance divided by the luck
                // multiplier, so a larger multiplier lowers the bar. For example, chance 30 with
                // luck 2 needs 15 or more, which 85 rolls in 100 meet.
                yield return new WaitForEndOfFrame();

                //spawn more pickup after delay for visual satisfaction

                if (UnityEngine.Random.Range(0, 100) >= killEvent.destroyPickupChance / SnakeController.instance.perkPickupLuckMultiplier)
                {
                    // The count is the random roll times the amount multiplier, for example 2 × 3
                    // = 6. Each pickup is placed 0.5 to 2 units away in a random XZ direction, one
                    // per frame.
                    int pickupsToSpawn = UnityEngine.Random.Range(killEvent.destroyPickupRandMin, killEvent.destroyPickupRandMax) * SnakeController.instance.perkPickupAmtMultiplier;

                    for (int i = 0; i < pickupsToSpawn; ++i)
                    {
                        float spawnDist = UnityEngine.Random.Range(0.5f, 2f);
                        Angle a = new Angle(UnityEngine.Random.Range(0, 360));
                        Vector3 randProjected = a.projectPointVector3XZ(spawnDist);
                        Vector3 targetSpawnPos = killEvent.pos + randProjected;
                        PickupBehaviour.spawnRandomPickupAtPos(killEvent.pos, targetSpawnPos, killEvent.destoryPickupFilterName, false);
                        yield return new WaitForEndOfFrame();
                    }
                }


                // A kill whose civilian still has panic pickups yields one extra pickup, using
                // pickupFilterName.
                if (killEvent.m_CurrPanicPickupCount > 0)
                {
                    float spawnDist = UnityEngine.Random.Range(0.5f, 2f);
                    Angle a = new Angle(UnityEngine.Random.Range(0, 360));
                    Vector3 randProjected = a.projectPointVector3XZ(spawnDist);
                    Vector3 targetSpawnPos = killEvent.pos + randProjected;
                    PickupBehaviour.spawnRandomPickupAtPos(killEvent.pos, targetSpawnPos, killEvent.pickupFilterName, true);
                    yield return new WaitForEndOfFrame();
                }


                yield return new WaitForEndOfFrame();
                //give player points

                ComboManagerBehaviour.instance.AddCivilian();

                ZombieFollow.instance.OnPickupCivilian(killEvent.npcName, killEvent.goName);//goname seems to vary !

                yield return new WaitForEndOfFrame();

                HUD.instance.addGenericConfirmText(Localization.t(StringUtils.randomString("ID_HUD_KILLMSG_1", "ID_HUD_KILLMSG_2", "ID_HUD_KILLMSG_3")
                                                                   , (Dictionary<string, object>)Tweener.Hash("NAME", killEvent.npcName)), Color.green);

                yield return new WaitForEndOfFrame();

                GameDirector.instance.showConfirmPlus(GameDirector.instance.adjustedZombieCount);
            }
        }
    }


    /// <summary>
    /// Steps the visible body and head animations of zombies from startZombieId up to, but not
    /// including, endZombieId, clipped to the list size. The list is read again on each pass, so
    /// added or removed zombies show up on the next pass. With yieldPerZombie each zombie costs a
    /// frame: 12 zombies in range take 13 frames per pass, counting the yield at the top.
    /// </summary>
    public IEnumerator zombieAnimUpdater(int startZombieId , int endZombieId , bool yieldPerZombie)
    {
        WaitForEndOfFrame wObj = new WaitForEndOfFrame();
        while (true)
        {
            yield return wObj;
            List<ZombieDroneBehaviour> zombies = GameDirector.instance.zombies;

            int updateCount = 0;
            for (int i = startZombieId; i < zombies.Count; ++i)
            {
                if (i >= endZombieId)
                    break;

                ZombieRenderableComponent r = zombies[i].m_Anim;

                if (r && r.isVisible )
                {
                    r.stepZombieFrame();
                }

                r = zombies[i].m_HeadAnim;

                if (r && r.isVisible)
                {
                    r.stepZombieFrame();
                }

                updateCount++;
                if (yieldPerZombie)
                    yield return wObj;
            }
        }
    }

    /// <summary>
    /// Steps one visible civilian per frame, so with 20 civilians each one advances once every 21
    /// frames.
    /// </summary>
    public IEnumerator civAnimUpdater()
    {
        WaitForEndOfFrame wObj = new WaitForEndOfFrame();
        while (true)
        {
            yield return wObj;
            List<CivilianNPC>  civilians = GameDirector.instance.civilians;

            int updateCount = 0;
            for (int i = 0; i < civilians.Count; ++i)
            {
               

                ZombieRenderableComponent r = civilians[i].m_Anim;

                if (r && r.isVisible)
                {
                    r.stepZombieFrame();
                }

                updateCount++;
                yield return wObj;
            }
        }
    }

    /// <summary>
    /// Switches to immediate mode, drops pending entries and enables the collider of every zombie
    /// currently in the list.
    /// </summary>
    public void setForceZombieQueueEnabledCollider()
    {
        forceZombieQueueEnabledCollider = true;
        enableColliderQueue.Clear();

        for(int i = 0;i < GameDirector.instance.zombies.Count;++i)
        {
            ZombieDroneBehaviour z = GameDirector.instance.zombies[i];
            if(z)
            {
                z.collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// In immediate mode, enables the collider now if there is one. Otherwise the object is queued
    /// for zombieColliderEnabled.
    /// </summary>
    public void queueEnableZombieColliderQueue(GameObject zombGo)
    {
        if(forceZombieQueueEnabledCollider)
        {
            if (zombGo && zombGo.collider)
            {
                zombGo.collider.enabled = true;
            }
        }
        else
        {
            enableColliderQueue.Add(zombGo);
        }

    }

    /// <summary>
    /// Drains the queue one object per frame. After each collider it enables, it waits 0.5 seconds
    /// of scaled time. Destroyed entries and entries without a collider are skipped without the
    /// wait.
    /// </summary>
    public IEnumerator zombieColliderEnabled()
    {
        WaitForEndOfFrame wFrameObj = new WaitForEndOfFrame();
        WaitForSeconds wSpawnObj = new WaitForSeconds(0.5f);
        while (true)
        {


            yield return wFrameObj;

            if (enableColliderQueue.Count > 0)
            {
                GameObject go = enableColliderQueue[0];
                enableColliderQueue.RemoveAt(0);

                if (go != null && go.collider)
                {
                    go.collider.enabled = true;
                    yield return wSpawnObj;
                }
            }
        }
    }

    /// <summary>
    /// Enables every queued collider at once, skipping destroyed entries and entries without a
    /// collider, and leaves the queue empty.
    /// </summary>
    public void forceColliderQueue()
    {
        while (enableColliderQueue.Count > 0)
        {

            if (enableColliderQueue.Count > 0)
            {
                GameObject go = enableColliderQueue[0];
                enableColliderQueue.RemoveAt(0);

                if (go != null && go.collider)
                {
                    go.collider.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// The touchCount of the last consumed swipe, or -1 before the first one.
    /// </summary>
    public int m_TriggerSwipeTouchCount = -1;

    /// <summary>
    /// Picks the first delay and starts the bark loop. Calling it again starts a second loop.
    /// </summary>
    public void startRandomShouts()
    {
        m_NextRandomBarkTime = UnityEngine.Random.Range(GameConstants.CIV_RAND_BARK_MIN_TIME, GameConstants.CIV_RAND_BARK_MAX_TIME);
        StartCoroutine(OnRandCivilanBarks());
    }

    /// <summary>
    /// Each round waits a frame, waits out any pause, then waits the chosen delay in scaled time
    /// and picks the next delay. A bark is skipped when barks, this component or input are
    /// disabled, when an NPC spoke within the minimum gap, or when there is no head.
    /// </summary>
    private IEnumerator OnRandCivilanBarks()
    {
        while(true)
        {
            yield return null;

            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }

            yield return new WaitForSeconds(m_NextRandomBarkTime);

            m_NextRandomBarkTime = UnityEngine.Random.Range(GameConstants.CIV_RAND_BARK_MIN_TIME, GameConstants.CIV_RAND_BARK_MAX_TIME);

            
            if(!enableRandomCivilianBarks || !enabled || !playerInputEnabled)
            {
                continue;
            }

            if(Time.time - NarritiveSpeechBehaviour.g_LastNpcSay > GameConstants.CIV_RAND_MIN_SINCE_LAST_SPEECH)
            {
                //contact with civ
                ZombieDroneBehaviour headDrone = instance.currentHead;

                if(!headDrone)
                    continue;

                List<CivilianNPC> civilians = GameDirector.instance.civilians;
                CivilianNPC nearestCiv = null;
                // -1 marks that no candidate has been found yet. The first civilian is always
                // taken, and it is replaced only by a strictly closer one.
                float nearestDist = -1;
                for(int i = 0;i < civilians.Count;++i)
                {
                    CivilianNPC civ = civilians[i];
                    float d = (headDrone.transform.position - civ.transform.position).magnitude;
                    if(d < nearestDist || nearestDist == -1)
                    {
                        nearestDist = d;
                        nearestCiv = civ;
                    }
                }

                if(nearestCiv)
                {
                    nearestCiv.randomBark();
                }
            }
        }

    }

    /// <summary>
    /// The no-death window starts now, not after the delay. With delay 1 and the default window of
    /// 2, protection lasts 1 second past the restore.
    /// </summary>
    public void restorePlayerAfterDelay(float delay, float noDeathForSecondsAfterDelay = 2)
    {
        Invoke("OnRestorePlayerAfterDelay", delay);
        setNoDeathForSeconds(noDeathForSecondsAfterDelay);
    }

    /// <summary>
    /// Re-enables this component, so Update and FixedUpdate run again, and points the camera at the
    /// head. This needs currentHead to be set by then.
    /// </summary>
    private void OnRestorePlayerAfterDelay()
    {
        HUD.instance.setLetterBox(false);
        enabled = true;
        CameraFollowBehaivour.instance.lookAtObject(instance.currentHead.gameObject);
    }

    public bool hasNoDeathForXSeconds()
    {
        return _hasNoDeathForXSeconds;
    }

    /// <summary>
    /// Non-positive durations are ignored. Each call schedules its own expiry, so overlapping
    /// windows end at the earliest one: setting 2 s at time 0 and 5 s at time 1 clears the flag at
    /// time 2.
    /// </summary>
    public void setNoDeathForSeconds(float t)
    {
        if (t <= 0)
            return;
        Invoke("OnNoDeathExpire", t);
        _hasNoDeathForXSeconds = true;
    }

    private void OnNoDeathExpire()
    {
        _hasNoDeathForXSeconds = false;
    }
}
