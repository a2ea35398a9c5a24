/*
 * Drives one civilian on a fixed-step state machine: FixedUpdate moves it between think, roam,
 * panic, stuck, intro and screamer states. A think step picks a grid-aligned heading and a target
 * point 1 to 3 units away, and roam or panic then push the rigidbody toward that point through
 * moveTowardsPos. The civilian registers with the GameDirector in Awake and in OnPoolEnable, and
 * unregisters on destroy or on pool release. Nearing the snake head causes panic, screams and
 * possible pickup drops. OnInfect and OnSpecialKill end its life with loot or a kill event, then
 * hand the object back to the pool, which OnPoolEnable reverses.
 */
using UnityEngine;
using System;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.core.text;

public class CivilianNPC : NPCBehaviour
{
	/// <summary>
	/// Has no initializer, so it is 0, which differs from every other state constant below; a step
	/// in this state picks the next heading and target point.
	/// </summary>
	public static int STATE_IDLE_THINK;

	/// <summary>
	/// Static, so the 1.5 second bark throttle in say is shared by all civilians rather than kept
	/// per instance.
	/// </summary>
	public static float g_LastNpcSay;
	public string civId;
	
	public AudioClip attackSfx;
	
	public string deathSfx;
	
	public enum NpcType { Male, Female, Chicken }
	
	public GameDirector m_Director;
	
	public GameObject m_Target;
	public GameObject m_InitialTarget;
	
	public float zombieAngle;
	
	public string npcName;
	
	public float m_TargetSpeed;
	
	public float roamRandomness = 0.02f;
	public float roamRandomnessSpeed = 0.3f;
	
	public ZombieRenderableComponent m_Anim;

	protected Collider m_Collider;
	
	public float m_Health = 100f;
	
	// Various variable regarding movement.
	public float speed = 0.2f;
	public float panicSpeed = 0.4f;
	
	public Vector3 m_MoveRandOffset = new Vector3();
	public float m_MoveToRandLerp = 1f;
	/// <summary>
	/// Last normalized heading on the XZ plane; moveTowardsPos compares each new heading against
	/// it, and its Y is never written so it stays 0.
	/// </summary>
	public Vector3 m_MoveVec = new Vector3();
	
	// Every character is given a state, this decides what they do at a given moment.
	public int npcState = STATE_IDLE_ROAM;
	/// <summary>
	/// State at the end of the previous processed step; FixedUpdate compares against it to detect
	/// entry into a state and to reset m_StateSteps.
	/// </summary>
	protected int m_LastNpcState = -1;
	
	public Vector3 nameTextOffset = new Vector3(0f, 0f, 0.19f);
	
	public bool canMove = true;
	public bool canDie = true;
	
	/// <summary>
	/// Used by OnSpecialKill and copied into the kill event by OnInfect. A roll of 0 to 99 must be
	/// at least the chance divided by the luck multiplier, so a larger value means fewer drops:
	/// with 25 and a multiplier of 1, rolls 25 to 99 drop.
	/// </summary>
	public int destroyPickupChance = 25;
	public int destroyPickupRandMin = 1;
	public int destroyPickupRandMax = 3;
	
	
	/// <summary>
	/// Panic drops need the civilian to have lived panicPickupMinTime seconds and the ZombieFollow
	/// head to be within panicPickupDist; m_CurrPanicPickupCount limits the total.
	/// </summary>
	public int panicPickupChance = 1;
	public int panicPickupRandMin = 1;
	public int panicPickupRandMax = 1;
	public int panicPickupCount = 1;
	public int panicPickupMinTime = 3;
	public int panicPickupDist=2;
	
	public string pickupFilterName = "civ";
	public string destoryPickupFilterName = "civ_destroy";
	
	/// <summary>
	/// Number of fixed steps in which all state logic is skipped; m_StateSteps counts steps since
	/// the last state change, slept steps included.
	/// </summary>
	protected int m_SleepSteps = 0;
	protected int m_StateSteps = 0;
	public int m_NextState = -1;
	public Vector3 m_MoveToPos;
	
	protected GameObject[] waypoints;
	protected int waypointId = 0;
	
	public static int STATE_DO_NOTHING = -1;
	public static int STATE_IDLE_ROAM = 1;
	public static int STATE_PANIC = 3;
	public static int STATE_INTRO = 4;
	public static int STATE_STUCK = 5;
	
	public static int STATE_SCREAMER_PANIC = 6;
	
	public Vector3 roamBasePos = Vector3.zero;
	public float maxRoamFromBasePos = 0.0f;
	
    private SnakeController m_SnakeController;

	public bool slowIdleMode = false;

    public bool lastSurvivorMode = false;
    private float distToSnake = 0;

    private float m_SpawnTime;

    /// <summary>
    /// Set by the stuck state and consumed by the next think step, which takes it as the heading
    /// and clears it.
    /// </summary>
    private Vector3 avoidDir = Vector3.zero;
    
    public NpcType npcType = NpcType.Male;
    
    /// <summary>
    /// Kept per instance, so each civilian throttles only its own panic screams.
    /// </summary>
    public float g_LastPanicSfxTime = 0;

    /// <summary>
    /// Drops left for this life; reset from panicPickupCount in Start and OnPoolEnable, and passed
    /// on in the kill event.
    /// </summary>
    public int m_CurrPanicPickupCount;
    
    public bool registeredWithDirector = false;
    
    
    /// <summary>
    /// Cached in Awake so that pool release and reuse can toggle every child sorter and renderer
    /// without searching again.
    /// </summary>
    public TopDownSortBehaivour[] gfxTopdownSorters;
    public Renderer[] gfxRenderers;
    
    public bool excludeFromCivCount = false;
    
    private Vector3 m_MoveDir;
    
    private GameObject mcAlertObj;
    
    private Vector3 screamStateOrginalPosition = Vector3.zero;
    
    /// <summary>
    /// Consecutive roam or panic steps below the target speed; once past 5 the state becomes
    /// STATE_STUCK.
    /// </summary>
    public int m_StuckSteps;
    
    public float vel;
    
	/// <summary>
	/// Caches components, picks a random facing and registers with the director at once, so the
	/// civilian is counted before Start runs; a GameDirector must exist in the scene or the
	/// register call throws.
	/// </summary>
	public void Awake()
	{
	    useGUILayout = false;
	    
	    zombieAngle = UnityEngine.Random.Range(0, 360);
		m_TargetSpeed = speed;
		
		m_Director = (GameDirector) FindObjectOfType(typeof(GameDirector));
		
		m_Anim = GetComponentInChildren<ZombieRenderableComponent>();
		
		m_Collider = GetComponentInChildren<Collider>();
		
	    m_SpawnTime = Time.timeSinceLevelLoad;
	    
	    m_Director.RegisterCivilian(this);
	    registeredWithDirector = true;
	    gfxTopdownSorters = GetComponentsInChildren<TopDownSortBehaivour>();
	    gfxRenderers = GetComponentsInChildren<Renderer>();
	}
   
	public void Start()
	{
	    m_SnakeController = (SnakeController) FindObjectOfType(typeof (SnakeController));
		// Replaces the initial roam state with think, so the first processed step picks a heading
		// and target.
		npcState = STATE_IDLE_THINK;
		
		if (maxRoamFromBasePos > 0f)
		{
			roamBasePos = transform.position;
		}
	    
	    deferredInitName();
	    
	    if(HUD.instance && HUD.instance.m_LevelInfo!=null){
	    	var collider = GetComponent<SphereCollider>();
	    	// Widens the sphere collider by a per-difficulty amount from a table indexed by
	    	// difficultyLevel, so that level must be inside the table's range.
	    	collider.radius += GameConstants.NPC_CIVILIAN_RADIUS[HUD.instance.m_LevelInfo.difficultyLevel];
	    }
	    
	    m_CurrPanicPickupCount = panicPickupCount;
	    
	    
	    // Freezing Y position and all rotation keeps the body on the XZ plane and stops physics
	    // from spinning it; facing is driven through zombieAngle instead.
	    gameObject.rigidbody.constraints = RigidbodyConstraints.FreezePositionY |
	                                            RigidbodyConstraints.FreezeRotationX |
	                                            RigidbodyConstraints.FreezeRotationY |
	                                            RigidbodyConstraints.FreezeRotationZ;
	}
	
	public void deferredInitName()
	{
		// Keeps a name that is already set and draws a random one only when it is empty and a
		// NameDatabase exists.
		if (string.IsNullOrEmpty(npcName) && NameDatabase.instance)
		{
			npcName = NameDatabase.instance.randCivNameForCivilian(this);
		}
	}
	
	
	public void playPanicScream()
	{
	    if (!GameConfigComponent.instance.gameConfig.enableCivilianScreams)
	        return;
	
	    // Chicken has no branch, so it stays silent here and in playLoudScream.
	    if (npcType == NpcType.Male)
	    {
	        GameSoundManager.instance.playSfxRandom(SfxConstants.SFX_HUMAN_PANIC_MALE_ALL, 0.5f, null);
	    }
	    else if (npcType == NpcType.Female)
	    {
	        GameSoundManager.instance.playSfxRandom(SfxConstants.SFX_HUMAN_PANIC_FEMALE_ALL, 0.5f, null);
	    }
	     
	}
	
	public void playLoudScream()
    {
        if (!GameConfigComponent.instance.gameConfig.enableCivilianScreams)
            return;
    
        if (npcType == NpcType.Male)
        {
            GameSoundManager.instance.playSfxRandom(SfxConstants.SFX_HUMAN_PANIC_MALE_SCREAM, 0.5f, null);
        }
        else if (npcType == NpcType.Female)
        {
            GameSoundManager.instance.playSfxRandom(SfxConstants.SFX_HUMAN_PANIC_FEMALE_SCREAM, 0.5f, null);
        }
         
    }
	

	/// <summary>
	/// Unregisters from the director; Unity's OnDestroy below forwards here.
	/// </summary>
	public void OnDestory()
	{
	    m_Director.UnRegisterCivilian(this);
	    registeredWithDirector = false;
	}

	private void OnDestroy()
	{
	    OnDestory();
	}

	void FixedUpdate ()
	{
	    if(m_Anim != null){
	    		// Facing is applied before the sleep check, so it updates even on skipped steps.
	    		m_Anim.setBodyDirection(Angle.normaliseAngleDeg(zombieAngle),false);
	    }
	
	    // A sleeping step skips everything after it, including the state-change bookkeeping at the
	    // end, but still advances m_StateSteps.
	    if (m_SleepSteps > 0)
	    {
	        m_SleepSteps--;
	        m_StateSteps++;
	        return;
	    }

	    vel = rigidbody.velocity.magnitude;


		// If we are doing nothing at all then don't do anything.
		if (npcState == STATE_DO_NOTHING)
		{

		}
		// If we are in think mode, then change into an appropiate mode.
		else if (npcState == STATE_IDLE_THINK)
		{
		    // Stops a thinking civilian in place; only non-kinematic bodies are touched.
		    if (rigidbody.isKinematic == false)
		    {
		        rigidbody.velocity = Vector3.zero;
		    }

			// We think for a few tries, starting from our current direction.
			var timeToThink = 3;
			var initialDirec = m_MoveDir;
			
			// If the Snake head is near, let's panic!
			if (SnakeController.instance.currentHead)
			{
			    var shpos = SnakeController.instance.currentHead.transform.position;
			    var dpos = transform.position - shpos;
			    var mag = dpos.magnitude;
			    dpos = dpos.normalized;
			    
			    distToSnake = mag;
			    
			    // Random.Range(4,8) returns 4 to 7 each step, so a civilian within 4 units always
			    // panics, one at 7 or more never does, and the band between varies.
			    if (mag < UnityEngine.Random.Range(4,8))
			    {
			        if (Time.timeSinceLevelLoad - m_SpawnTime > panicPickupMinTime)
			        {
			        	var dp2 = ZombieFollow.instance.head.transform.position - transform.position;
			        	// A drop needs all of these at once: the head close enough, drops left, no
			        	// panic on the last step and a passing roll.
			        	if(dp2.magnitude < panicPickupDist && m_CurrPanicPickupCount>0 && 
			        	     		m_LastNpcState != STATE_PANIC && UnityEngine.Random.Range(0, 100) >= panicPickupChance / SnakeController.instance.perkPickupLuckMultiplier){
			        	    
			        	    // The integer Range excludes its max but returns min when both are
			        	    // equal, so the defaults 1 and 1 give 1 before the amount multiplier;
			        	    // the counter falls only for pickups that actually spawn.
			        	    var dropCount = UnityEngine.Random.Range(panicPickupRandMin, panicPickupRandMax) * SnakeController.instance.perkPickupAmtMultiplier;
			        	    for (var j = 0; j < dropCount; j++)
			        	    {
			        	        var dropItem = PickupBehaviour.spawnRandomPickup(gameObject, pickupFilterName, true);
			        	        if (dropItem)
			        	        {
			        	            m_CurrPanicPickupCount--;
			        	        }
			        	    }
			        	}
			        
			        }
			    

				    // Panic is chosen whether or not any pickup dropped.
				    npcState = STATE_PANIC;	
				    
				    // Screams only if more than a random 1 to 6 seconds have passed since this
				    // civilian last screamed.
				    if (GameConfigComponent.instance.gameConfig.enableCivilianScreams &&
				        (Time.timeSinceLevelLoad - g_LastPanicSfxTime > UnityEngine.Random.Range(1,7)))
				    {
				        playPanicScream();
				        g_LastPanicSfxTime = Time.timeSinceLevelLoad;
				    }
				    
				   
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
			
			// We do some simple movement based off what direction the player is moving in.
			for (int i = 0; i < timeToThink; i++)
			{
				// Determin the random  direction we should travel in.
				if (UnityEngine.Random.Range(0, 100) >= 50)
				{
					if (UnityEngine.Random.Range(0, 100) >= 50)
					{
						m_MoveDir.Set(0, 0, 1);
					}
					else
					{
						m_MoveDir.Set(0, 0, -1);
					}
					
					if (m_SnakeController.m_PlayerMoveVec.z == 1 && m_MoveDir.z == -1)
					{
						m_MoveDir.Set(0, 0, 1);
					}
					else if (m_SnakeController.m_PlayerMoveVec.z == -1 && m_MoveDir.z == 1)
					{
						m_MoveDir.Set(0, 0, -1);
					}
					
					// In last-survivor mode, when the snake is within a random 4 to 7 units, 80%
					// of tries copy the player's move vector outright.
					if (lastSurvivorMode && UnityEngine.Random.Range(0, 100) >= 20 && distToSnake < UnityEngine.Random.Range(4, 8))
					{
						m_MoveDir = m_SnakeController.m_PlayerMoveVec;
					}
				}
				else
				{
					if (UnityEngine.Random.Range(0, 100) >= 50)
					{
						m_MoveDir.Set(-1, 0, 0);
					}
					else
					{
						m_MoveDir.Set(1, 0, 0);
					}
					
					if (m_SnakeController.m_PlayerMoveVec.x == 1 && m_MoveDir.x == -1)
					{
						m_MoveDir.Set(1, 0, 0);
					}
					else if (m_SnakeController.m_PlayerMoveVec.x == -1 && m_MoveDir.x == 1)
					{
						m_MoveDir.Set(-1, 0, 0);
					}
					
					
					if (lastSurvivorMode && UnityEngine.Random.Range(0, 100) >= 20 && distToSnake < UnityEngine.Random.Range(4, 8))
					{
						m_MoveDir = m_SnakeController.m_PlayerMoveVec;
					}
				}
				
				// If we should be avoiding a direction, then use that.
				if (avoidDir != Vector3.zero)
				{
					m_MoveDir = avoidDir;
					avoidDir = Vector3.zero;
					break;
				}
				
				// If we have determined a new direction, then break.
				if (m_MoveDir != initialDirec)
				{
					break;
				}
			}
			
			// Make a decision about where we should walk to afterwards.
			var moveDis = UnityEngine.Random.Range(1, 4);
			m_MoveToPos = transform.position + (m_MoveDir * moveDis);
		}
		
		// If we are in roam mode, we must control roaming behavior.
		else if (npcState == STATE_IDLE_ROAM)
		{
			// Recomputed every step, so a change to slowIdleMode or speed takes effect at once.
			m_TargetSpeed = speed;
			
			if (slowIdleMode)
			{
				m_TargetSpeed = m_TargetSpeed / 2;
			}
			
			var moveVect = transform.position - m_MoveToPos;
			
			// Once we arrive, the transition to a new tick.
			if (moveVect.magnitude <= 0.5f)
			{
				npcState = STATE_IDLE_THINK;
				m_SleepSteps = 1;
			}

			if (!moveTowardsPos(m_MoveToPos, m_TargetSpeed))
			{
			}
				
			var velocityVec = rigidbody.velocity;

			// Six consecutive steps under the target speed count as blocked and switch to the
			// stuck state.
			if (velocityVec.magnitude < m_TargetSpeed)
			{
				m_StuckSteps++;

				if (m_StuckSteps > 5)
				{
					m_StuckSteps = 0;
					npcState = STATE_STUCK;
				}
			} else
			{
				m_StuckSteps = 0;
			}
		}
		
		// The panic state is entered when a con of sorts approaches the NPC, as such we need to move fast to a new location.
		else if (npcState == STATE_PANIC)
		{
			m_TargetSpeed = panicSpeed;
			m_Anim.npcPanic = true;
			
			// After 100 steps of panic the civilian calms down only if the director reports no
			// zombies.
			if (m_StateSteps > 100)
	        {
	            if (m_Director.zombies.Count == 0)
	            {
	                npcState = STATE_IDLE_THINK;
	                m_SleepSteps = 2;
	            }
	        }

			var moveVect = transform.position - m_MoveToPos;


			// Reaching the target also ends panic, with two skipped steps before thinking again.
			if (moveVect.magnitude <= 0.5f)
			{
				npcState = STATE_IDLE_THINK;
				m_SleepSteps = 2;
			}


			moveTowardsPos(m_MoveToPos, m_TargetSpeed);

			if (rigidbody.velocity.magnitude < m_TargetSpeed)
			{
				m_StuckSteps++;

				if (m_StuckSteps > 5)
				{
					m_StuckSteps = 0;
					npcState = STATE_STUCK;
				}
			} else
			{
				m_StuckSteps = 0;
			}


		}

		// The intro state is for moments where the civilian only needs to be entered into the scene.
		else if (npcState == STATE_INTRO)
		{
    		// Only fixes the facing and never moves the body; the civilian stays here until
    		// something else changes npcState.
    		m_Anim.setBodyDirection(Angle.normaliseAngleDeg(-90), false);
        }
		
		// The stuck state is when the NPC has collided with something, and needs to correct their position.
		else if (npcState == STATE_STUCK)
		{
			// Without enableCivRayTest we simply pick a random direction to avoid.
			if (!GameConfigVO.instance.enableCivRayTest)
			{
				
				// The roll is 0 to 99: 1 to 25 avoids toward -z, 26 to 50 toward +z, 51 to 75
				// toward -x, and 0 or 76 to 99 toward +x.
				var whichWay = UnityEngine.Random.Range(0, 100);
				
				if (whichWay > 0 && whichWay <= 25)
				{
					avoidDir.Set(0, 0, -1);
				}
				else if (whichWay > 25 && whichWay <= 50)
				{
					avoidDir.Set(0, 0, 1);
				}
				else if (whichWay > 50 && whichWay <= 75)
				{
					avoidDir.Set(-1, 0, 0);
				}
				else
				{
					avoidDir.Set(1, 0, 0);
				}


				npcState = STATE_IDLE_THINK;
			}
			
			// Otherwise we raycast around us to find which way is blocked.
			else
			{
				// Casts 1 unit in +z, -z, -x and +x in that order; each hit sets the opposite
				// direction, so the last blocked direction wins. If nothing is hit, the state
				// stays stuck and retries next step.
				var raycastDirec = new Vector3();
				raycastDirec.Set(0, 0, 1);

				var hitData = new RaycastHit();

				if (Physics.Raycast(transform.position, raycastDirec, out hitData, 1f))
				{
					avoidDir.Set(0, 0, -1);
					npcState = STATE_IDLE_THINK;
				}

				raycastDirec.Set(0, 0, -1);

				if (Physics.Raycast(transform.position, raycastDirec, out hitData, 1f))
				{
					avoidDir.Set(0, 0, 1);
					npcState = STATE_IDLE_THINK;
				}

				raycastDirec.Set(-1, 0, 0);

				if (Physics.Raycast(transform.position, raycastDirec, out hitData, 1f))
				{
					avoidDir.Set(1, 0, 0);
					npcState = STATE_IDLE_THINK;
				}

				raycastDirec.Set(1, 0, 0);

				if (Physics.Raycast(transform.position, raycastDirec, out hitData, 1f))
				{
					avoidDir.Set(-1, 0, 0);
					npcState = STATE_IDLE_THINK;
				}
			}
		}

		// SCREAMER PANIC STATE
		// This state is a special state, when the civilian will wildly shuffle around on the spot.
		else if (npcState == STATE_SCREAMER_PANIC)
		{
		    //apply shake
		    var shakeSpeed = 0.002f;
		    var shakeForce = 0.05f;
		    
		    // Runs only on the first step in this state: remembers the spot to shake around and
		    // shows the alert icon.
		    if (m_LastNpcState != npcState)
		    {
		        screamStateOrginalPosition = transform.position;
		        AddAlertIcon();
		    }
		    
		    // Places the body at the remembered spot plus a random point within 0.05 units every
		    // step, so it jitters without drifting.
		    transform.position = screamStateOrginalPosition + UnityEngine.Random.insideUnitSphere * shakeForce;
		    
		    shakeForce -= shakeSpeed;
		    
		    
			m_Anim.npcPanic = true;
		}
		
		// All other states are not programmed and we should return to roam mode.
		else
		{
			// Any state value without a branch returns to think after 50 skipped steps.
			npcState = STATE_IDLE_THINK;
			m_SleepSteps = 50;
		}



		// If we have changed states, we should reset our step counter.
		if (npcState != m_LastNpcState)
		{
			m_LastNpcState = npcState;
			m_StateSteps = 0;
		} else
		{
			m_StateSteps++;
		}
	}
	
	private void AddAlertIcon()
	{
	    // Removes any earlier icon first, so at most one exists per civilian.
	    RemoveAlertIcon();
	    mcAlertObj = new GameObject();
		mcAlertObj.name = "alert_icon";
		mcAlertObj.transform.rotation = Quaternion.Euler(90,0,0);
		
		var mc = mcAlertObj.AddComponent<StaticMovieClipBehaviour>();
		var sorter = mcAlertObj.AddComponent<TopDownSortBehaivour>();
		sorter.layerId = 2;
		
		mc.swf = GameConstants.FX_ALERT_ICON_SWF;
		mc.symbolName = GameConstants.FX_ALERT_ICON_SYMBOL;
		// Awake is called again after swf and symbolName are set, because AddComponent already ran
		// it before those fields had values.
		mc.Awake();
		
		// Parented beside the renderable component so it follows the civilian's graphics at a
		// fixed local offset.
		mcAlertObj.transform.parent = m_Anim.transform.parent;
		
		mcAlertObj.transform.localPosition = new Vector3(0,-1,0.1f);
	}
	
	public void RemoveAlertIcon()
	{
	    if(mcAlertObj){
	    	Destroy(mcAlertObj);
	    }
	    mcAlertObj = null;
	}

	public void Damage(DamageInfo damage)
	{
		// Nothing, boy!
	}

	public void roamRandomOffset()
	{
		// Asks VectorUtils.RandomClone for a new offset from the current one, with roamRandomness
		// for X and Z and 0 for Y, and restarts the blend toward it.
		m_MoveRandOffset = VectorUtils.RandomClone(m_MoveRandOffset, roamRandomness, 0f, roamRandomness);
		m_MoveToRandLerp = 0;
	}

	/// <summary>
	/// Turns the target into a unit heading on XZ and adds it times the speed to the velocity with
	/// VelocityChange, ignoring mass. Last-survivor mode doubles the speed, and canMove false
	/// returns true without moving.
	/// </summary>
	public bool moveTowardsPos(Vector3 pos, float useSpeed)
	{
		if (!canMove)
		{
			return true;
		}
		
		if (lastSurvivorMode)
		{
			useSpeed = useSpeed * 2;
		}

		// Normalize this because we need a heading.
		var previousMoveVec = m_MoveVec;
		
		m_MoveVec.x = pos.x - transform.position.x;
		m_MoveVec.z = pos.z - transform.position.z;

		m_MoveVec = m_MoveVec.normalized;

		// Find the dot product between the last move refeance and the new
		// move reference. This should let us decided if we are changing direction.
		var dotProd = Vector3.Dot(previousMoveVec, m_MoveVec);
		
		if (rigidbody != null)
		{
			rigidbody.AddForce(m_MoveVec * useSpeed, ForceMode.VelocityChange);
		}
		
		// Converts the heading to a facing angle: (1,0,0) gives 90-90=0, (0,0,1) gives 180-90=90,
		// and (0,0,-1) gives 0-90=-90.
		zombieAngle = (float) ((Math.Atan2(m_MoveVec.x, -m_MoveVec.z) * (180 / Math.PI)) - 90);
			
		// If the dot product is suddenly reverse the vector, then we should abandon the move.
		if (dotProd > 1.3 || dotProd < 0.3)
		{
			return false;
		}
		
		// By default return true that we successfully handled the move.
		return true;
	}

	/// <summary>
	/// Builds and sends the kill event with this civilian's name, position and pickup settings,
	/// plays a random death sound and reports the collision, then hands the object back to the
	/// pool.
	/// </summary>
	public void OnInfect(ZombieDroneBehaviour zdrone)
	{
	    //don't collide after death 
	    collider.enabled = false;
	    
		var evt = new KillCivilianEvent();
		evt.goName = gameObject.name;
		evt.npcName = npcName;
		evt.pos = transform.position;
		evt.intTargetFrameID = zdrone.intTargetFrameID;
		
		evt.destoryPickupFilterName = destoryPickupFilterName;
		evt.destroyPickupChance = destroyPickupChance;
		evt.destroyPickupRandMin = destroyPickupRandMin;
		evt.destroyPickupRandMax = destroyPickupRandMax;
		evt.destoryPickupFilterName = destoryPickupFilterName;
		
		// Passes on how many panic drops are left so the event carries that state.
		evt.m_CurrPanicPickupCount = m_CurrPanicPickupCount;
		evt.pickupFilterName = pickupFilterName;
		
		m_SnakeController.eventDispatcher.dispatchEvent(evt);
	    
	    GameSoundManager.instance.playSfx(SfxConstants.SFX_CONGA_DEATH_ALL[UnityEngine.Random.Range(0, SfxConstants.SFX_CONGA_DEATH_ALL.Length)], 1); 
	    SnakeController.instance.pushCivCollision(evt);
	    // Must come last, because release moves the object off the map; the event captured the
	    // position beforehand.
	    poolReleaseObject();
	}
	
	public void SetInitialTarget(GameObject obj)
	{
		m_InitialTarget = obj;
	}
	
	public void say(Vector3 pos, string txt, string font, Color color, float time, GameObject parent, bool isNarritive)
	{
		// Non-narrative speech is dropped if any civilian spoke under 1.5 seconds ago.
		if (Time.time - g_LastNpcSay < 1.5f && !isNarritive)
		{
			return;
		}
		
		NarritiveSpeechBehaviour.speechBubble(pos, txt, time, parent, GameConstants.SPEECH_PRIORITY_CIVBARK);
		g_LastNpcSay = Time.time;
	}
	
	public bool FindWayPoints()
	{
		// Replaces the waypoint list with every object tagged Waypoint, and always returns true.
		waypoints = GameObject.FindGameObjectsWithTag("Waypoint");
		return true;
	}
	
	void NpcSaved()
	{
	    Debug.LogWarning("NPC SAVED");
	    // Destroying the object triggers OnDestroy, which unregisters it from the director.
	    Destroy(gameObject);
	}

    public void NarritiveSpeech(string str)
    {
        // A lifetime of 99999 keeps the bubble up until something else replaces or removes it.
        say(transform.position + nameTextOffset, str, GameConstants.SPEECH_BUBBLE, Color.black, 99999, gameObject, true);
    }

	public void Speech(string str, float time = 2)
    {
        say(transform.position + nameTextOffset, str, GameConstants.SPEECH_BUBBLE, Color.black, time, gameObject, true);
	}

	public void IntroSpeech(string str)
	{
	    Speech(str, 2);
	}
	
	public ZombieRenderableComponent getZombieRenderableComponent()
	{
		
		// Lazily found, so callers work even before Awake has cached it.
		if (m_Anim == null)
		{
			m_Anim = GetComponentInChildren<ZombieRenderableComponent>();
		}
		
		return m_Anim;
	}
	
	/// <summary>
	/// The getter and setter are asymmetric: setting 0 stores 180, and the getter then returns 180.
	/// </summary>
	public float direction
	{
		get
		{
			return zombieAngle;
		}

		set
		{
		    zombieAngle = value + 180;
		}
	}

	public string animName
	{
		get
		{
		    var rca = getZombieRenderableComponent();
		    
		    // Reverse lookup from the current prefix id to its name; returns the first match in
		    // the dictionary's enumeration order, or null if none matches.
		    foreach (string key in ZombieRenderableComponent.animNameMappings.Keys)
		    {
		        if (ZombieRenderableComponent.animNameMappings[key] == rca.animPrefixId)
		        {
		            return key;
		        }
		    }
            return null;
		}

		set
		{
		    var rca = getZombieRenderableComponent();
		    // An unknown name is logged and the current animation is left as it was.
		    if (!ZombieRenderableComponent.animNameMappings.ContainsKey(value))
		    {
		        Debug.Log("Unkown anim: " + value);
		        return;
		    } 
			rca.animPrefixId = ZombieRenderableComponent.animNameMappings[value];
		}
	}
	
	public int animId
	{
		get
		{
		    var rca = getZombieRenderableComponent();
		    return (int) rca.animPrefixId;
		}

		set
		{
		    var rca = getZombieRenderableComponent();
		    rca.animPrefixId = (uint) value;
		    rca.animDirty = true;
		}
	}
	
	public void SetPanicState()
	{	   
	    m_Anim.npcPanic = true;
	    // Shows the panic look at once but goes through think, which decides from the snake
	    // distance whether to really panic.
	    npcState = STATE_IDLE_THINK;
	}
	
	public void dropGrenade()
	{
	    // Loads and spawns the grenade at the civilian, then tweens it after a 0 to 0.3 second
	    // delay to a random point 0.1 to 2 units away in a random XZ direction over 1.5 seconds.
	    var pfab = (GameObject) Instantiate(Resources.Load("prefabs/military/Grenade"));
	    pfab.transform.position = transform.position;
	    
	    var maxRange = 2f;
	    var minRange = 0.1f;
	    
	    var center = transform.position;
	    var spawnRange = UnityEngine.Random.Range(minRange, maxRange);
	    var randDir = new Angle(UnityEngine.Random.Range(0,360));
	    var spawnOffset = randDir.projectPointVector3XZ(spawnRange);
	    
	    Tweener.addTween(pfab, Tweener.Hash("delay", UnityEngine.Random.Range(0f, 0.3f), "position", center+spawnOffset, "time", 1.5f, "transition", Tweener.TransitionType.easeOutBack)).OnComplete(delegate() {});
	}
	
	public void randomBark()
	{
	    // Barks are loaded once from the localization entry, split on ';', and cached on the HUD
	    // for all civilians; the built-in strings are used if that yields nothing.
	    if (HUD.instance.civBarks == null || HUD.instance.civBarks.Length == 0)
	    {
		    var localBarks = pumpkin.core.text.Localization.t("ID_CIV_BARKS_1");
		    HUD.instance.civBarks = localBarks.Split(';');
	    }
	    
	    if (HUD.instance.civBarks == null || HUD.instance.civBarks.Length == 0)
	    {
	        Debug.LogError("Failed to load barks from lang table, using default");
	        HUD.instance.civBarks = GameConstants.CIV_RAND_BARK_STRINGS;
	    }
		
	    var str = HUD.instance.civBarks[UnityEngine.Random.Range(0, HUD.instance.civBarks.Length)];
	    
	    Speech(str);
	    
	}

	public void OnSpecialKill()
	{
	    // Turns off collisions, plays a blood splat 1 unit above the body, adds to the combo
	    // count, rolls for loot, plays a death sound and hands the object back to the pool.
	    collider.enabled = false;

	    //add a blood animation
        var effectIdx = 0;
		var fx = ExplosionBehaivour.create("Prefabs/bloodDirectionalSplat", 0);
		var fxMc = fx.GetComponentInChildren<MovieClipBehaviour>().movieClip;

		fxMc.gotoAndStop(effectIdx);
		var e = fxMc.getChildAt(0) as MovieClip;
		e.gotoAndPlay(1);
	    fx.transform.position = gameObject.transform.position + new Vector3(0, 1f, 0);

	    //get partner points
	    ComboManagerBehaviour.instance.AddCivilian();

        //spawn the loot
	    if (UnityEngine.Random.Range(0, 100) >= destroyPickupChance / SnakeController.instance.perkPickupLuckMultiplier)
	    {
	        var dropCount = UnityEngine.Random.Range(destroyPickupRandMin, destroyPickupRandMax) * SnakeController.instance.perkPickupAmtMultiplier;
	        for (var j = 0; j < dropCount; j++)
	        {
	            PickupBehaviour.spawnRandomPickup(gameObject, destoryPickupFilterName, true);
	        }
	    }
        
        GameSoundManager.instance.playSfx(SfxConstants.SFX_CONGA_DEATH_ALL[UnityEngine.Random.Range(0, SfxConstants.SFX_CONGA_DEATH_ALL.Length)], 1);
	    poolReleaseObject();
	}
	
	
	
    /// <summary>
    /// Undone step by step in OnPoolEnable. Unregisters and returns the object to the pool, then
    /// hides it by moving it to (-1000,0,-1000), making the body kinematic and disabling collider,
    /// animation, sorters and renderers.
    /// </summary>
    public void poolReleaseObject()
    {
        m_Director.UnRegisterCivilian(this);
        registeredWithDirector = false;
        
        PrefabPoolBehaivour.instance.releaseObject(gameObject);
        enabled = false;
        
        if (m_Collider)
        {
            transform.position = new Vector3(-1000,0,-1000);
            m_Collider.enabled = false;
        }
        
        //hide
        transform.position = new Vector3(-1000,0,-1000);
        rigidbody.isKinematic = true;
        
        if (m_Anim)
        {
            m_Anim.enabled = false;
        }
        
        for (var i = 0; i < gfxTopdownSorters.Length; i++)
        {
            gfxTopdownSorters[i].enabled = false;
        }
        
        for (var i = 0; i < gfxRenderers.Length; i++)
        {
            gfxRenderers[i].enabled = false;
        }
        
        
        
    }
    
    /// <summary>
    /// Reverses poolReleaseObject and resets what is set per life: drop count, spawn time (so
    /// panicPickupMinTime counts from reuse), facing, speed, a fresh name and a roam state, and it
    /// clears any alert icon.
    /// </summary>
    public void OnPoolEnable()
    {
        m_Director.RegisterCivilian(this);
        registeredWithDirector = true;
        
        enabled = true;
        
        if (m_Anim)
        {
            m_Anim.enabled = true;
        }
        
        rigidbody.isKinematic = false;
        m_Collider.enabled = true;
    
        for (var i = 0; i < gfxTopdownSorters.Length; i++)
        {
            gfxTopdownSorters[i].enabled = true;
        }
        
        for (var i = 0; i < gfxRenderers.Length; i++)
        {
            gfxRenderers[i].enabled = true;
        }
        
        
        m_CurrPanicPickupCount = panicPickupCount;
	    m_SpawnTime = Time.timeSinceLevelLoad;
	    zombieAngle = UnityEngine.Random.Range(0, 360);
		m_TargetSpeed = speed;
		npcState = STATE_IDLE_ROAM;
		
		if (NameDatabase.instance)
		{
			npcName = NameDatabase.instance.randCivNameForCivilian(this);
		}
		
		RemoveAlertIcon();
		
        poolRestoreCount++;
    }
    
    /// <summary>
    /// Counts how many times this instance has come back from the pool.
    /// </summary>
    public int poolRestoreCount = 0;
    
    
    
    
}
