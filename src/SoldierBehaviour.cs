/*
 * Drives an NPC soldier through an integer state machine stepped in FixedUpdate. m_SleepSteps
 * pauses the machine for a number of physics steps. Roaming picks random destinations, and most
 * destination changes are queued through PhysicsQueryQueue, whose callback OnProcessPhysicsQuery
 * sets m_MoveToPos and then switches to the state saved in m_NextState. Attacks cycle FindTarget,
 * TurnTowardsTarget and FireAtTarget, then return to roaming through a queued query. While
 * isActing is set, only the cutscene move from MoveTo runs. At spawn, PlaceWithoutOverlap keeps
 * the body kinematic and jumps it around until it settles, so no force applies before then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.geom;
using UnityEngine;

public class SoldierBehaviour : NPCBehaviour
{
    public bool enableRayTest;
    public bool waitForAsync;
    
#region "income meshnpcmodelbehaviour"
    public float roamRandomness = 0.02f;
    public float roamRandomnessSpeed = 0.3f;

    // 0 is dead 100 is full health
    public float m_Health = 100.0f;
    // The speed we move the teddy with
    public float speed = 0.2f;
    public float panicSpeed = 0.4f;
#endregion
    
    public static float g_LastNpcSay;
    public AudioClip attackSfx;
    public string deathSfx;

    public GameDirector       m_Director;
    protected int       m_SleepSteps;
    protected int       m_StateSteps;
    public GameObject   m_Target;
    public GameObject   m_InitialTarget;
    public Vector3      m_MoveRandOffset = new Vector3(0, 0, 0);
    public float        m_MoveToRandLerp = 1.0f;
    public Vector3      m_MoveToPos;
    public Vector3      m_MoveVec = new Vector3(0, 0, 0);
    protected GameObject[] waypoints;
    protected int       waypointId;
    public int          npcState = STATE_IDLE_ROAM;
    public static int   STATE_IDLE_ROAM = 1;
    public static int   STATE_ALERT     = 2;
    public static int   STATE_PANIC     = 3;
    public static int   STATE_WAYPOINT  = 4;
    public static int   STATE_ATTACK_FIND_ZOMBIE_TARGET = 5;
    public static int   STATE_ATTACK_TURN   = 6;
    public static int   STATE_ATTACK_FIRE   = 7;
    public static int   STATE_ATTACK_CHECK_TARGET   = 8;
    public static int   STATE_CUTSCENE_MOVETO   = 9;
    /// <summary>
    /// Left unset, so it is 0, a value no other state uses.
    /// </summary>
    public static int   STATE_IDLE_THINK;

    public static float CONST_PANIC_ROAMRANDOMNESS = 2.0f;
    public static float CONST_PANIC_SPEED   = 2.0f;

    public static float CONST_IDLE_ROAMRANDOMNESS = 0.5f;

    protected float     m_TargetSpeed;
    public float        zombieAngle;
    protected int       m_LastNpcState = -1;
    public int          m_NextState = -1;
    public string       npcName;
    public Vector3      nameTextOffset = new Vector3(0, 0, 0.19f);

    public List<Vector3>   patrolPoints = new List<Vector3>();
    protected SoldierRenderableComponent m_Anim;
    protected Collider    m_Collider;

    public bool enableQueueRayTest  = true;
    public bool canAttack           = true;
    public float fireRate           = 2;
    public float m_LastFireTime;
    public float spread;
    public float angle;
    public float randomSpread;
    public bool firing;
    public int missleCounter;
    public int numOfMissiles        = 4;
    public int count                = 1;
    public string projectile        = "bullet_pistol";
    public bool targetPlayer        = true;
    public bool canMove             = true;
    public bool canDie              = true;
    public bool isActing;
    public Vector3 roamBasePos;
    public float maxRoamFromBasePos;
    private bool bGOPositioned;
    private UnityEngine.Bounds m_CameraRestriction;
    
    private ZombieFollow m_ZombieFollow;
    public int m_StuckSteps;
    public float vel;
    
    public void Awake()
    {
        useGUILayout = false;
        // Keeps forces from moving the body until CheckGameObjectOverlap has placed the soldier
        // and clears this.
        rigidbody.isKinematic = true;
    }
    
    public void Start()
    {
        // Requires an object named OBJECT_LEVEL_BOUNDS_NAME with a collider in the scene; its
        // bounds decide when placement ends.
        m_CameraRestriction = (GameObject.Find(GameConstants.OBJECT_LEVEL_BOUNDS_NAME)).collider.bounds;
        StartCoroutine("PlaceWithoutOverlap");
        m_Director = (GameDirector)FindObjectOfType(typeof(GameDirector));    
        m_ZombieFollow = (ZombieFollow)FindObjectOfType(typeof(ZombieFollow));
        m_Anim = GetComponentInChildren<SoldierRenderableComponent>();
        m_Collider = GetComponentInChildren<Collider>();
        findNextMoveToPos(false);
        npcState = STATE_IDLE_ROAM;
        panicSpeed = CONST_PANIC_SPEED;
        m_TargetSpeed = speed;
        // The roam anchor is captured only when confined roaming is on; OnProcessPhysicsQuery
        // centres destinations on it.
        if (maxRoamFromBasePos > 0) {roamBasePos = transform.position;}
    }

    public void OnDestory()
    {
    }

    private void FixedUpdate()
    {
        if (m_Anim != null)
        {
            // Runs every step, even while sleeping or acting, turning the walk angle from
            // moveTowardsPos back by 180 degrees for the body.
            m_Anim.setBodyDirection(Angle.normaliseAngleDeg(zombieAngle + 180.0f));
        }
        if (isActing)
        {
            if (npcState == STATE_CUTSCENE_MOVETO)
            {
                var dist = (transform.position - m_MoveToPos);    
                if (dist.magnitude <= 0.5f)
                {
                    npcState = STATE_IDLE_THINK;
                    if (canAttack) {
                        // This sleep count only starts falling once isActing is cleared, because
                        // the countdown below is skipped while acting.
                        m_SleepSteps = 2;
                    } else {
                        m_SleepSteps = 50;
                    }
                }
                moveTowardsPos(m_MoveToPos, m_TargetSpeed);
        
                var _vel = rigidbody.velocity;
                // If velocity stays below the walking speed for more than 10 steps in a row, the
                // soldier counts as stuck. It keeps its scripted target and sets a 10 step sleep.
                if (_vel.magnitude < speed)
                {
                    m_StuckSteps++;
                    if (m_StuckSteps > 10)
                    {
                        m_StuckSteps = 0;
                        m_SleepSteps = 10;
                    }
                }
                else
                {
                    m_StuckSteps = 0;
                }
            }
            // While acting, the sleep countdown, state machine and m_StateSteps tracking are all
            // skipped.
            return;
        }
        
        if (m_SleepSteps > 0)
        {
            m_SleepSteps--;
            m_StateSteps++;
            // Sleeping steps still age the current state, so ALERT and PANIC time-outs include
            // them.
            return;
        }
        vel = rigidbody.velocity.magnitude;
        
        if (enableRayTest)
        {
            Physics.Raycast(transform.position, Vector3.one);
        }
        else if (enableQueueRayTest)
        {
            // With this flag set, which is the default, every awake step only queues a roam query,
            // and the state branches below never run.
            findNextMoveToPosWithRayTest(false, STATE_IDLE_ROAM);
        }
        else
        {
            if (npcState == STATE_IDLE_THINK)
            {
                m_TargetSpeed = speed;
                // Zombies win over roaming: with any present and canAttack set, the soldier
                // switches to target search after a single-step pause.
                if ((m_Director.zombies.Count > 0) && canAttack)
                {
                    npcState = STATE_ATTACK_FIND_ZOMBIE_TARGET;
                    m_SleepSteps = 1;
                    return;
                }
                else
                {
                    findNextMoveToPosWithRayTest(false, STATE_IDLE_ROAM);
                    // Random.Range with ints excludes the maximum, so the pause is 10 to 44 steps.
                    m_SleepSteps = UnityEngine.Random.Range(10, 45);
                }
            }
            else if (npcState == STATE_IDLE_ROAM && !isInConversation)
            {
                var dist = (transform.position - m_MoveToPos);    
                if (dist.magnitude <= 0.5f)
                {
                    npcState=STATE_IDLE_THINK;
                    if (canAttack) {
                        m_SleepSteps = 2;
                    } else {
                        m_SleepSteps = 50;
                    }
                }
                moveTowardsPos(m_MoveToPos, m_TargetSpeed);
        
                var _vel = rigidbody.velocity;
                // Unlike the cutscene and panic cases, a stuck roamer picks a new destination
                // directly, without the query queue.
                if (_vel.magnitude < speed)
                {
                    m_StuckSteps++;
                    if (m_StuckSteps > 10)
                    {
                        m_StuckSteps = 0;
                        m_SleepSteps = 10;
                        findNextMoveToPos(false);
                    }
                }
                else
                {
                    m_StuckSteps = 0;
                }
            }
            else if (npcState == STATE_ALERT)
            {
                Debug.LogWarning("ALERT MODE ACTIVE");
                
                // After 100 steps in ALERT the soldier returns to thinking after a 30-step pause.
                if (m_StateSteps > 100)
                {
                    npcState=STATE_IDLE_THINK;
                    m_SleepSteps = 30;
                }
                moveTowardsPos(m_MoveToPos, m_TargetSpeed);
            }
            else if (npcState == STATE_PANIC)
            {
                // Panic ends only once both 100 steps have passed and no zombies remain.
                if ((m_StateSteps > 100) && (m_Director.zombies.Count == 0))
                {
                    npcState=STATE_IDLE_THINK;
                    m_SleepSteps = 30;
                }
                var dist     = (transform.position - m_MoveToPos);
                if (dist.magnitude <= 0.5f)
                {
                    // A panicking soldier keeps moving by queuing a new panic destination each
                    // time it arrives.
                    findNextMoveToPosWithRayTest(false, STATE_PANIC);
                }
                moveTowardsPos(m_MoveToPos, m_TargetSpeed);
                
                if (rigidbody.velocity.magnitude < speed)
                {
                    m_StuckSteps++;
                    if (m_StuckSteps > 10)
                    {
                        m_StuckSteps = 0;
                        m_SleepSteps = 10;
                        findNextMoveToPosWithRayTest(false, STATE_PANIC);
                    }
                }
                else
                {
                    m_StuckSteps = 0;
                }
            }
            else if (npcState == STATE_WAYPOINT) {
            }
            else if (npcState == STATE_ATTACK_FIND_ZOMBIE_TARGET)
            {
                FindTarget();
            }
            else if (npcState == STATE_ATTACK_TURN)
            {
                TurnTowardsTarget();
            }
            else if (npcState == STATE_ATTACK_FIRE)
            {
                FireAtTarget();
            }
            else if (npcState == STATE_ATTACK_CHECK_TARGET)
            {
                findNextMoveToPosWithRayTest(false, STATE_IDLE_ROAM);
            }
            else    
            {
                // Any unmatched state, such as 9 when not acting, falls back to roaming after a
                // 50-step pause.
                npcState=STATE_IDLE_ROAM;
                m_SleepSteps = 50;
            }

        }
        

        if (m_InitialTarget)
        {
            FollowInitialTargetUpdate();
        }

        // m_StateSteps counts steps spent in the current state and restarts from 0 whenever the
        // state changes.
        if (npcState != m_LastNpcState)
        {
            m_LastNpcState = npcState;
            m_StateSteps = 0;
        }
        else
        {
            m_StateSteps++;
        }
    }
    
    #region "TMP testing" 
    public void findNextMoveToPos(bool mustBeRandom)
    {
        // With patrol points and mustBeRandom false, the current destination is kept unchanged.
        if ((patrolPoints.Count > 0) && !mustBeRandom)
        {
        }
        else
        {
            // The destination is a random offset from the current position, built by
            // VectorUtils.RandomClone with roamRandomness.
            m_MoveToPos = transform.position + VectorUtils.RandomClone(m_MoveRandOffset, roamRandomness,0,roamRandomness); 
        }
    }

    /// <summary>
    /// To be used when we don't want to have soldiers that just wander
    /// </summary>
    public void roamRandomOffset()
    {
        m_MoveRandOffset = VectorUtils.RandomClone(m_MoveRandOffset, roamRandomness,0,roamRandomness);
        m_MoveToRandLerp = 0.0f;
    }
    

    public void FollowInitialTargetUpdate()
    {
    }
    #endregion
    
    // Move towards target pos
    public void moveTowardsPos(Vector3 pos, float speed)
    {
        if(!canMove){
            return;
        }
        m_MoveVec.x = pos.x-transform.position.x;
        m_MoveVec.z = pos.z-transform.position.z;
        m_MoveVec.y = 0;   
        // Only the horizontal direction counts, so the push is the same at any distance from the
        // target.
        m_MoveVec = m_MoveVec.normalized;
        if (rigidbody != null)
        {
            // VelocityChange adds speed straight to the velocity each call, ignoring mass; it has
            // no effect while the body is kinematic.
            rigidbody.AddForce(m_MoveVec*speed, ForceMode.VelocityChange);
        }
        // The heading is the atan2 angle minus 180; moving along +x gives -180, which FixedUpdate
        // turns back into a body direction of 0.
        zombieAngle = (float)(Math.Atan2(m_MoveVec.z,m_MoveVec.x)*180.0/3.1415926535897931) - 180.0f;
    }
    public void SetInitialTarget(GameObject obj)
    {
        m_InitialTarget = obj;
    }
    #region Income mesh code

    public void kill()
    {
        // Only the health value changes; nothing in this class acts on it.
        m_Health = 0.0f;
    }

    private void NpcSaved()
    {
        Debug.LogWarning("NPC SAVED");

        // Removes the whole soldier object, not just this component.
        Destroy(gameObject);
    }

    #endregion
    #region "TMP weapon handling"

    private float TurnModel(Vector3 vTarget)
    {
        Vector3 vTemp = vTarget - gameObject.transform.position;
        // Also stored in the angle field. A target straight along +z gives atan2 90, so the result
        // is -90.
        angle = (float)(Math.Atan2(vTemp.z,vTemp.x)*180.0/3.1415926535897931) - 180.0f;
        return angle;
    }
    
    public float                direction
    {
        get { return zombieAngle; }
        // Reading does not undo writing: setting 0 stores 180, and reading then gives 180.
        set { zombieAngle = value + 180; }
    }
    
    public void FindTarget()
    {
        // Look after the drones.
        if (m_Director.zombies.Count <= 0)
        {
            npcState = STATE_IDLE_ROAM;
            return;
        }

        // Both the director's zombie list and ZombieFollow's list must be non-empty.
        if (m_ZombieFollow.zombieGOs.Count == 0)
        {
            npcState = STATE_IDLE_ROAM;
            return;
        }

        // Only the first followed zombie is ever targeted.
        m_Target = m_ZombieFollow.zombieGOs[0].gameObject;
        if (m_Target)
        {
            // Targets 10 units or more away are dropped and the soldier goes back to roaming
            // toward its current destination.
            if (Vector3.Distance(m_Target.transform.position, transform.position) < 10.0f)
            {
                npcState = STATE_ATTACK_TURN;
            }
            else
            {
                npcState = STATE_IDLE_ROAM;
            }
        }
        else
        {
            npcState = STATE_IDLE_ROAM;
        }
    }
    
    public void TurnTowardsTarget()
    {    
        // Turning is immediate, so the soldier moves to the fire state on the next awake step.
        findTargetAngle();

        npcState = STATE_ATTACK_FIRE;
    }

    public void FireAtTarget()
    {
        if (canFire())
        {
            doFire();
        }
    }    
    
    public bool canFire()
    {
        // Time.time is in seconds: with fireRate 2 and a last shot at 10.0, the next may fire at
        // 12.0 or later. The state stays at FIRE until then.
        return (Time.time - m_LastFireTime >= fireRate);
    }
    
    public void doFire()
    {
        findTargetAngle();
        
        fireWeapon();
        m_LastFireTime = Time.time;
    }
    
    public void findTargetAngle()
    {
        if (m_Target)
        {
            zombieAngle = TurnModel(m_Target.transform.position);
        }
        else
        {
            // A destroyed target makes this re-run the search, which may change npcState.
            FindTarget();
        }
    }
    
    public void fireWeapon()
    {
        Boolean useObjPool  = true;
        // Shots start half the spread to one side and step by the full spread, so count 2 with
        // spread 20 fires at -10 and +10.
        float _fireAngle = -spread/2;

        for (int i=0; i< count; i++)
        {
            GameObject _projectileObj = null;
            _projectileObj = (GameObject)Instantiate(Resources.Load("prefabs/" + this.projectile));
            if (_projectileObj == null)
                continue;
        
            ProjectileBehaviour projectile  = _projectileObj.GetComponent<ProjectileBehaviour>();
            projectile.isEnemy              = targetPlayer;
            projectile.owner                = transform.gameObject; // pass ourself to spawned entity.
            projectile.useObjectPool        = useObjPool;

            // The base angle comes from the renderable's locked angle, not from zombieAngle.
            Angle _worldAngle = new Angle(m_Anim.lockedAngle);
            _worldAngle.degrees += _fireAngle;

            _fireAngle += spread;

            projectile.dir                  = _worldAngle.projectPointVector3XZ(1.0f);
        
            // -- Angle launch for projectile direction.
            _projectileObj.transform.position = transform.position + _worldAngle.projectPointVector3XZ(0.42f) - new Vector3(0, 0, 0.1f);
            // Unity angles run the other way from the Angle value, hence 360 minus its degrees.
            _projectileObj.transform.localEulerAngles   = new Vector3(-90.0f, 0f, 360-_worldAngle.degrees);
            firing = true;
            missleCounter++;
        }
        // After a volley, the next awake step queues a roam query, and the callback moves the
        // soldier back to roaming.
        npcState = STATE_ATTACK_CHECK_TARGET;
    }

    #endregion
    
    #region "HACK!!>>Pre-emptive solution"
    public void findNextMoveToPosWithRayTest(bool mustBeRandom, int nextState)
    {
        // The destination and state change happen later in the callback; until then npcState is
        // unchanged, so the calling branch may run again.
        PhysicsQueryQueue.instance.addQueue(gameObject, this.OnProcessPhysicsQuery);
        m_NextState = nextState;
        waitForAsync = true;
    }
    
    public void OnProcessPhysicsQuery()
    {
        // Unity reports a destroyed component as null, so a callback that arrives after
        // destruction does nothing.
        if (this == null) return;
        
        // Forced true, so the patrol branch below is never taken from here.
        bool mustBeRandom = true;
        waitForAsync = false;
        if (this)
        {
            Physics.Raycast(transform.position, Vector3.one);

            if ((patrolPoints.Count > 0) && !mustBeRandom)
            {
            }
            else if (maxRoamFromBasePos > 0) // confined roaming
            {
                float roamRand = roamRandomness;
                // The random spread is capped at the roam radius: panic randomness 2 with
                // maxRoamFromBasePos 1 gives 1, while the default 0.02 is kept.
                if (roamRand > maxRoamFromBasePos) { roamRand = maxRoamFromBasePos; }
                m_MoveToPos = roamBasePos+ VectorUtils.RandomClone(m_MoveRandOffset, roamRand,0,roamRand); 
            }
            else
            {
                m_MoveToPos = transform.position + VectorUtils.RandomClone(m_MoveRandOffset, roamRandomness,0,roamRandomness); 
            }
            // Applies the state that was saved when the query was queued.
            npcState = m_NextState;
        }
    }
    #endregion
    public void NarritiveSpeech(string str)
    {
    }
    
    /// <summary>
    /// cutscene command to move to location
    /// </summary>
    public void MoveTo(Vector3 pos)
    {
        // Only honoured while isActing is set; otherwise state 9 falls through to the idle-roam
        // fallback.
        npcState    = STATE_CUTSCENE_MOVETO;
        m_MoveToPos = pos;
    }
    
    public SoldierRenderableComponent  getZombieRenderableComponent()
    {
        if (m_Anim == null)
        {
            // Looked up on first use, so the anim properties work even before Start has cached it.
            m_Anim = GetComponentInChildren<SoldierRenderableComponent>();
        }
        return m_Anim;
    }

    public string animName
    {
        get
        {
            SoldierRenderableComponent renderable = getZombieRenderableComponent();
            // Reverse lookup by value; the first name mapped to the current prefix id is returned,
            // or null if none is.
            foreach (string aName in SoldierRenderableComponent.animNameMappings.Keys)
            {
                if (SoldierRenderableComponent.animNameMappings[aName] == renderable.animPrefixId)
                {
                    return aName;
                }
            }
            return null;
        }
        set
        {
            SoldierRenderableComponent renderable = getZombieRenderableComponent();
            if (!SoldierRenderableComponent.animNameMappings.ContainsKey(value))
            {
                Debug.Log("Unkown anim: " + value);
                return;
            }
            renderable.animPrefixId = (int)ZombieRenderableComponent.animNameMappings[value];
        }
    }
    
    public int animId
    {
        get 
        {
            SoldierRenderableComponent renderable = getZombieRenderableComponent();
            return renderable.animPrefixId; 
        }
        
        set
        {
            SoldierRenderableComponent renderable = getZombieRenderableComponent();
            renderable.animPrefixId = value;
            // Flags the renderable so it picks up the new prefix.
            renderable.animDirty = true;
        }
    }

    public void SetPanicState()
    {
        m_Anim.npcPanic = true;
        npcState = STATE_PANIC;
        // The larger randomness makes each queued panic destination land farther away; the speed
        // is left unchanged.
        roamRandomness = CONST_PANIC_ROAMRANDOMNESS;
    }

    public void SetIdleState()
    {
        npcState = STATE_IDLE_ROAM;
        // Idle randomness is 0.5, not the 0.02 the field starts with.
        roamRandomness = CONST_IDLE_ROAMRANDOMNESS;
    }
    
    
    #region "NPCS positioning issue"
    
    IEnumerator PlaceWithoutOverlap()
    {
        while (true)
        {
            // The centre is read once per call, so all jumps during that call are offsets from the
            // same spot.
            CheckGameObjectOverlap(transform.position, 5.0f);
            yield return null;
        }
    }
    
    public void CheckGameObjectOverlap(Vector3 center, float radius)
    {
        while (!bGOPositioned)
        {
            Collider[]      hitColliders    = Physics.OverlapSphere(center, radius);
            
            for (int i = 0; i < hitColliders.Length; i++)
            {
                // A jump happens for a collider that is neither this object nor the level bounds
                // while the soldier is outside those bounds; any other collider settles it.
                if ((hitColliders[i].name != gameObject.name) &&  (hitColliders[i].name !=GameConstants.OBJECT_LEVEL_BOUNDS_NAME) && !m_CameraRestriction.Contains(transform.position))
                {
                    // Random.Range with ints excludes the maximum, giving offsets from -2 to 3; a
                    // centre at x 10, z 5 with offsets 3 and -2 moves the soldier to x 13, z 3.
                    int _offsetX     = UnityEngine.Random.Range(-2, 4);
                    int _offsetZ     = UnityEngine.Random.Range(-2, 4);
                    
                    transform.position = new Vector3(center.x + _offsetX, 0.0f, center.z + _offsetZ);
                }
                else
                {
                    StopCoroutine("PlaceWithoutOverlap");
                    
                    // Only now do forces from moveTowardsPos move the soldier, and y is flattened
                    // to the ground plane.
                    rigidbody.isKinematic = false;
                    transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
                    
                    bGOPositioned = true;
                }
            }
        }
    }
    #endregion
}
