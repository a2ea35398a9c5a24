/*
 * Runs one segment of a snake-like conga of zombies: it registers with the GameDirector when it
 * wakes or comes back from the pool, and unregisters when killed or released. Trigger callbacks
 * handle the level exit, blockades and civilians to infect. Collision callbacks on the current
 * head turn obstacle, hazard or self hits into OnDeathCollide, where only the head dies and a body
 * segment may disarm a mine instead. A death spawns a facing-matched blood splat, gibs, a stain
 * and a sound, and reports the lost life to SnakeController. The skin methods swap the body and
 * head sprite sources and re-apply facing, and a shared counter lets only the latest perk skin be
 * restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZombieDroneBehaviour : MonoBehaviour
{
    public ZombieRenderableComponent m_Anim;
    private GameDirector m_GameDirector;
    private ZombieFollow m_ZombieFollow;
    private GameObject gfx;
    private TopDownSortBehaivour[] gfxTopdownSorters;
    public Renderer[] gfxRenderers;
    private GameObject shadow;
    private GameObject deathExplode;
    private GameObject bloodStain;
    public float damageAmount = 100f;
    /// <summary>
    /// Starts at 10, so one DamageInfo whose damageAmount is 10 or more kills through Damage.
    /// </summary>
    private float m_Health = 10f;

    public bool isHead
    {
        get
        {
            // Read fresh on every call, so a segment becomes or stops being the head as soon as
            // SnakeController's currentHead changes.
            return SnakeController.instance.currentHead == this;
        }
    }
    public bool isIntroZombie;
    /// <summary>
    /// Copy of m_Anim's target angle frame, refreshed at the end of SetAnimAngleFromMoveVec.
    /// </summary>
    public int intTargetFrameID;
    public bool godmode;
    public bool hasDetachableHead;
    public bool isChicken;
    public ZombieRenderableComponent m_HeadAnim;
    /// <summary>
    /// Skin given to CreateRandomSkinnedZombie(string, string); restorePerkSkin re-applies this
    /// pair.
    /// </summary>
    private string m_SkinBodyUrl;
    private string m_SkinHeadUrl;
    /// <summary>
    /// Raised by each successful setPerkSkin; a restore only applies when its id equals the current
    /// value.
    /// </summary>
    private int m_SkinRestoreId;
    private Vector3 m_PlayerMoveVec;
    /// <summary>
    /// Starts at -1, so the first SetAnimAngle with any other angle is not skipped by its equality
    /// check.
    /// </summary>
    public float m_Angle = -1f;
    public bool goneThroughExitDoor;
    private SnakeController m_SnakeController;
    /// <summary>
    /// Director step at registration; self-collision ignores segments registered within the last 10
    /// steps.
    /// </summary>
    private int m_StartStepId;




    void Awake()
    {
        m_Anim = transform.FindChild("gfx").GetComponentInChildren<ZombieRenderableComponent>();    
        // The head renderer under "gfx_head" is only looked up when the segment has a detachable
        // head.
        if(hasDetachableHead )
        m_HeadAnim = transform.FindChild("gfx_head").GetComponentInChildren<ZombieRenderableComponent>();    

        m_GameDirector = (GameDirector)FindObjectOfType(typeof(GameDirector));
        // Without a GameDirector in the scene, m_StartStepId stays 0 and the segment is not
        // registered.
        if (m_GameDirector != null)
        {
            m_StartStepId = GameDirector.stepId;
            m_GameDirector.RegisterZombie(this);
        }
        goneThroughExitDoor = false;
        gfx = transform.FindChild("gfx").gameObject;
        var shadowTransform = transform.FindChild("Shadow");
        if (shadowTransform)
        {
            shadow = shadowTransform.gameObject;
        }
        // Cached once so OnPoolEnable and OnPoolRelease can toggle every sorter and renderer
        // without searching again.
        gfxTopdownSorters = GetComponentsInChildren<TopDownSortBehaivour>();
        gfxRenderers = GetComponentsInChildren<Renderer>();

    } // Awake

    void Start()
    {
        m_ZombieFollow = (ZombieFollow)FindObjectOfType(typeof(ZombieFollow));
        m_SnakeController = (SnakeController)FindObjectOfType(typeof(SnakeController));
        if (isIntroZombie) StartCoroutine("SetIntroZombieAngle");
        // Freezes Y movement and all rotation, so physics only slides the segment across the XZ
        // plane.
        this.gameObject.rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
    }

    IEnumerator SetIntroZombieAngle()
    {
        // After the first pass SetAnimAngle returns early, because m_Angle already equals 270.
        // Later iterations just wait a frame each until the renderer reports 270.
        while (m_Anim.getLastAngle() != 270f)
        {
            SetAnimAngle(270f);
            yield return null;
        }
    } // SetIntroZombieAngle

    public void Damage(DamageInfo damage)
    {
        // A dead segment ignores further hits, so OnDeathCollide runs once. Example: 10 minus 4
        // leaves 6, then minus 7 gives -1 and the segment dies.
        if (m_Health <= 0f) return;

        m_Health -= damage.damageAmount;

        if (m_Health <= 0f)
        {
            damage.position = transform.position;
            OnDeathCollide(damage);
        }
    } // Damage
    public void SetAnimAngle(float ang, bool force = false)
    {
        // m_Angle keeps the raw value and only the renderer gets the normalised one, so 450 and 90
        // count as different here.
        if (m_Angle == ang && !force) return;

        m_Angle = ang;
        m_Anim.setBodyDirection(pumpkin.geom.Angle.normaliseAngleDeg(ang), force);
        if (hasDetachableHead) m_HeadAnim.setBodyDirection(pumpkin.geom.Angle.normaliseAngleDeg(ang), force);
    }

    public void kill()
    {
        m_GameDirector.UnRegisterZombie(this);
    }

    void OnTriggerEnter(Collider other)
    {
        // Disabled segments, such as pooled ones, ignore all triggers.
        if (!this.enabled) return;

        // When the exit is open, the segment is hidden and loses its collider, and it returns
        // before the other tag checks.
        if (other.gameObject.tag == "LevelEnd" && m_GameDirector.exitOpen)
        {
            gfx.renderer.enabled = false;
            collider.enabled = false;
            return;
        }

        if (other.gameObject.tag == "blockade")
        {
            gameObject.collider.enabled = false;
            // Destroy takes effect at the end of the frame, so the object still exists while
            // ResetSnakeHead runs.
            Destroy(gameObject);
            m_SnakeController.ResetSnakeHead();
        }

        if (other.gameObject.tag == "civilian")
        {
            CivilianNPC civObj = other.GetComponent<CivilianNPC>();
            if (civObj.npcType == CivilianNPC.NpcType.Chicken)
            {
                // The int overload excludes the maximum, giving 0 to 99. Values 16 to 99, 84 in
                // 100, give chicken gibs and 0 to 15 give human gibs.
                if(UnityEngine.Random.Range(0,100)> 15)
                {
                    GibExplodeBehaviour.BlastGibs(other.gameObject.transform.position, "prefabs/gibs/gibletChicken", 5);
                }
                else
                {
                    GibExplodeBehaviour.BlastGibs(other.gameObject.transform.position, "prefabs/gibs/gibletHuman", 5);
                }
            } // IF
            else
            {
                GibExplodeBehaviour.BlastGibs(other.gameObject.transform.position, "prefabs/gibs/gibletHuman", 5);
            } // ELSE
            // The gibs have already spawned even if the collection below does nothing because the
            // snake is standing still.
            OnCivilianCollected(civObj);
        }
    }

    void OnCivilianCollected(CivilianNPC civObj)
    {

        // A civilian is infected only while the snake's move vector is nonzero.
        if (m_SnakeController.m_PlayerMoveVec.sqrMagnitude > 0)
        {
            civObj.OnInfect(this);
            m_SnakeController.OnCivilianCollected(civObj.gameObject);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only the current head reacts to collisions.
        if (!isHead) return;
        if (collision.gameObject.tag == "Obstacle" || collision.gameObject.tag == "Hazard")
        {
            // For a unit move vector straight into the surface, the dot is -1 and the offset is 0;
            // moving parallel to it gives a dot of 0 and an offset of -1. With the 0.5 threshold,
            // a unit vector counts as a hit within 60 degrees of head-on.
            float headOnOffset = -Vector3.Dot(m_SnakeController.m_PlayerMoveVec, collision.contacts[0].normal) - 1.0f;

            float dangerThreshold = 0.5f;

            if (Mathf.Abs(headOnOffset) < dangerThreshold)
            {

                // Bullet time starts before the death is handled.
                m_SnakeController.SetSelectCollideBulletTime(1.0f);

                DroneCollisionDebug.createWithCollision(collision);

                var damageInfo = new DamageInfo();
                damageInfo.amount = 99999f;
                damageInfo.causeObject = collision.gameObject;
                damageInfo.hitNormal = collision.contacts[0].normal;
                damageInfo.position = transform.position;
                OnDeathCollide(damageInfo);

                if (AchievementManager.instance != null)
                    AchievementManager.instance.notifyHitWall();
            }
        }
			// hmm.. snake has hit itself!?

         else if (collision.gameObject.tag == "zombieDrone")
        {
			ZombieDroneBehaviour that = collision.gameObject.GetComponent<ZombieDroneBehaviour>();
			// Both segments must be more than 10 steps old. Example: at step 25, this segment from
			// step 10 passes with 15, but one from step 20 fails with 5.
			if (that && GameDirector.stepId - m_StartStepId > 10 && GameDirector.stepId - that.m_StartStepId > 10)
			{
				float headOnOffset = -Vector3.Dot (m_SnakeController.m_PlayerMoveVec, collision.contacts [0].normal) - 1.0f;
				float dangerThreshold = 0.5f;

				if (Mathf.Abs (headOnOffset) > dangerThreshold)
					return;

				// IndexOf returns -1 when the segment is not in the list, which also falls under
				// the 3 cutoff, so that case is ignored too.
				int otherPlace = ZombieFollow.instance.zombieGOs.IndexOf(that);

				if(otherPlace<3)
					return;

				// While self-collision bullet time is active, a second self hit is ignored.
				if (!m_SnakeController.isSelfCollideBulletTime)
				{
					m_SnakeController.SetSelectCollideBulletTime (1.0f);
					killWithCollision (collision);
					if (AchievementManager.instance != null)
						AchievementManager.instance.notifyHitSelf();
				}

			}
			
		}
    }

 

    /// <summary>
    /// Goes straight to OnDeathCollide and not through Damage, so m_Health stays the same. Unlike
    /// the obstacle path, no hit normal is set.
    /// </summary>
    public void killWithCollision(Collision collision)
    {
        var damageInfo = new DamageInfo();
        damageInfo.amount = 99999f;
        damageInfo.causeObject = collision.gameObject;
        damageInfo.position = transform.position;
        OnDeathCollide(damageInfo);
    }
    public void killWithCOllider(Collider collider)
    {
        var damageInfo = new DamageInfo();
        damageInfo.amount = 99999f;
        damageInfo.causeObject = collider.gameObject;
        damageInfo.position = transform.position;
        OnDeathCollide(damageInfo);
    }

    void OnDeathCollide(DamageInfo damageInfo)
    {

        // Godmode skips everything, including mine disarming.
        if (godmode)
            return;
        

        // disarm mine?
        bool hitMine = false;
        MineBehaivour mineBehaivour = null;
        if (damageInfo.causeObject)
        {
            mineBehaivour = damageInfo.causeObject.GetComponent<MineBehaivour>();
            if (mineBehaivour)
            {
                hitMine = true;
            }
        }

        // not the head? don't die

        if (!isHead)
        {
            // A body segment never dies. Touching an armed mine disarms it, and statDisarmed stops
            // the same mine from counting twice.
            if (mineBehaivour && !mineBehaivour.statDisarmed)
            {
                mineBehaivour.statDisarmed = true;
                HUD.instance.m_MinesDissarmed += 1;
                
                HUD.instance.addGenericConfirmText("ID_MINE_DISARMED", Color.green, 1f, HUD.ConfirmPriority.Normal);

                if (AchievementManager.instance != null)
                    AchievementManager.instance.notifyMineDisarm();
            }
            return;
        }

        // This fires before the spawn grace check, so it can be sent even when the grace period
        // then blocks the death.
        if (hitMine == true && AchievementManager.instance != null)
            AchievementManager.instance.notifyMineDeath();

        // some time after spawn no expensive deaths
        if (SnakeController.instance.hasNoDeathForXSeconds())
            return;

        if (!gameObject)
            return;


        // The splat clip stops on the frame that matches the segment's facing, and its first child
        // plays from frame 1, so the splat points where the segment faced.
        int targetAngleFrameId = m_Anim.m_TargetAngleFrameId;

        deathExplode = ExplosionBehaivour.create("Prefabs/bloodDirectionalSplat");
        var mc = deathExplode.GetComponentInChildren<MovieClipBehaviour>().movieClip;
        mc.gotoAndStop(targetAngleFrameId);
        var mcc = (pumpkin.display.MovieClip)mc.getChildAt(0);
        mcc.gotoAndPlay(1);

        deathExplode.transform.position = gameObject.transform.position + new Vector3(0f, 1f, 0f);

        GibExplodeBehaviour.BlastGibs(transform.position, "prefabs/gibs/gibletZombie", 5);

        // The int range excludes the array length, so any index it picks is valid.
        string bloodStainPrefab = GameConstants.FX_BLOOD_STAIN_PREFABS[UnityEngine.Random.Range(0, GameConstants.FX_BLOOD_STAIN_PREFABS.Length)];
        bloodStain = ExplosionBehaivour.create(bloodStainPrefab);        
        bloodStain.transform.position = transform.position + new Vector3(0f, 0f, -0.5f);

        // SnakeController receives the full damage info for the lost life.
        m_SnakeController.OnLifeLost(damageInfo);

        GameSoundManager.instance.playSfx(SfxConstants.SFX_CONGA_DEATH_ALL[UnityEngine.Random.Range(0, SfxConstants.SFX_CONGA_DEATH_ALL.Length)]);
    }



    /// <summary>
    /// Undoes the hiding done at the level exit, restoring the collider, the gfx renderer and the
    /// shadow.
    /// </summary>
    public void RevealZombie()
    {
        this.gameObject.collider.enabled = true;
        gfx.renderer.enabled = true;
        if (shadow)
            shadow.renderer.enabled = true;
    }

    /// <summary>
    /// x is tested before z, so a diagonal such as (1,0,1) faces 0. A zero vector leaves the facing
    /// as it was but still copies the frame id.
    /// </summary>
    public void SetAnimAngleFromMoveVec(Vector3 vec, bool force = false)
    {
        if (m_PlayerMoveVec == vec && !force) return;

        // Stored even when m_Anim is absent, so a later forced call can re-apply it.
        m_PlayerMoveVec = vec;

        if (!m_Anim) return;

        if (m_PlayerMoveVec.x < 0)
        {
            m_Anim.setBodyDirection(180, false);
            if (hasDetachableHead) m_HeadAnim.setBodyDirection(180, false);
        }
        else if (m_PlayerMoveVec.x > 0)
        {
            m_Anim.setBodyDirection(0, false);
            if (hasDetachableHead) m_HeadAnim.setBodyDirection(0, false);
        }
        else if (m_PlayerMoveVec.z < 0)
        {
            m_Anim.setBodyDirection(270, false);
            if (hasDetachableHead) m_HeadAnim.setBodyDirection(270, false);

        }
        else if (m_PlayerMoveVec.z > 0)
        {
            m_Anim.setBodyDirection(90, false);
            if (hasDetachableHead) m_HeadAnim.setBodyDirection(90, false);

        }

        intTargetFrameID = m_Anim.m_TargetAngleFrameId;
    }


    /// <summary>
    /// Unlike OnDeathCollide, this leaves no stain and reports no lost life. It plays the splat
    /// without looping and always destroys the object.
    /// </summary>
    public void OnDestroyDrone()
    {

        int targetAngleFrameId = m_Anim.m_TargetAngleFrameId;


        deathExplode = ExplosionBehaivour.create("Prefabs/bloodDirectionalSplat");
        var mc = deathExplode.GetComponentInChildren<MovieClipBehaviour>().movieClip;
        mc.looping = false;
        mc.gotoAndStop(targetAngleFrameId);
        var mcc = (pumpkin.display.MovieClip)mc.getChildAt(0);
        mcc.gotoAndPlay(1);

        deathExplode.transform.position = gameObject.transform.position + new Vector3(0f, 1f, 0f);
        // For chickens, rolls of 51 to 99, 49 in 100, give chicken gibs; the rest give zombie
        // gibs.
        if (isChicken && UnityEngine.Random.Range(0, 100) > 50)
        {
            GibExplodeBehaviour.BlastGibs(transform.position, "prefabs/gibs/gibletChicken", 5);
        }
        else
        {
            GibExplodeBehaviour.BlastGibs(transform.position, "prefabs/gibs/gibletZombie", 5);
        }
        gameObject.collider.enabled = false;
        Destroy(gameObject);


        GameSoundManager.instance.playSfx(SfxConstants.SFX_CONGA_DEATH_ALL[UnityEngine.Random.Range(0, SfxConstants.SFX_CONGA_DEATH_ALL.Length)]);
    }




    void OnPickup(PickupBehaviour pickup)
    {
        // The pickup is used even when there is no HUD or item entry; the stats are only counted
        // when both exist.
        pickup.use(true);

        if (pickup.itemEntry != null && HUD.instance)
        {
            HUD.instance.m_PickupsCollected.Add(pickup.itemEntry.name);

            var ls = HUD.instance.m_LevelStats;
            ls.pickupsCollectedTotal++;

            if (pickup.itemEntry.isGib)
            {
                ls.gibsCollected++;
            }
        }


    }

    /// <summary>
    /// Body and head are chosen independently. Unlike setSkinnedZombie, this stores no URLs and
    /// does not re-apply facing.
    /// </summary>
    public void CreateRandomSkinnedZombie()
    {
        if (!hasDetachableHead)
            return;

        int rnd = UnityEngine.Random.Range(0, GameConstants.SKIN_BODY_ALL.Length);

        string bodyUrl = GameConstants.SKIN_BODY_ALL[rnd];
        string headUrl = GameConstants.SKIN_HEAD_ALL[UnityEngine.Random.Range(0, GameConstants.SKIN_HEAD_ALL.Length)];

        m_Anim.m_bodyUrl = bodyUrl;
        m_Anim.m_attackUrl = bodyUrl;
        m_Anim.cacheKey = bodyUrl;
        m_Anim.Awake();

        m_HeadAnim.hasHead = true;
        m_HeadAnim.m_headUrl = headUrl;
        m_HeadAnim.cacheKey = headUrl;
        m_HeadAnim.Awake(); 
    }

    public void CreateRandomSkinnedZombie(string bodyUrl, string headUrl)
    {
        // Stored before applying, so restorePerkSkin can return to this skin even if applying it
        // fails now.
        m_SkinBodyUrl = bodyUrl;
        m_SkinHeadUrl = headUrl;

        if (!setSkinnedZombie(m_SkinBodyUrl, m_SkinHeadUrl))
            Debug.LogError("Failed to create skinned zombie, hasDetachableHead=" + hasDetachableHead + ", m_SkinBodyUrl=" + m_SkinBodyUrl + ", m_SkinHeadUrl=" + m_SkinHeadUrl);
    }

    public bool setSkinnedZombie(string bodyUrl, string headUrl)
    {
        if (!hasDetachableHead)
            return false;

        if (bodyUrl == null || headUrl == null)
            return false;

        m_Anim.m_bodyUrl = bodyUrl;
        m_Anim.m_attackUrl = bodyUrl;
        m_Anim.cacheKey = bodyUrl;
        // Awake is called again so the renderer rebuilds from the new URL and cache key.
        m_Anim.Awake();

        m_HeadAnim.hasHead = true;
        m_HeadAnim.m_headUrl = headUrl;
        m_HeadAnim.cacheKey = headUrl;
        m_HeadAnim.Awake();

        // The facing is forced because the rebuilt renderers have lost it: the head uses its move
        // vector and body segments use their stored angle.
        if (isHead)
        {
            SetAnimAngleFromMoveVec(m_PlayerMoveVec, true);
        }
        else
        {
            SetAnimAngle(m_Angle, true);
        }

        m_Anim.stepZombieFrame();
        m_HeadAnim.stepZombieFrame();

        return true;
    }

    /// <summary>
    /// Returns 0 on failure. Example: a first perk returns 1 and a second returns 2;
    /// restorePerkSkin(1) is then ignored and restorePerkSkin(2) applies.
    /// </summary>
    public int setPerkSkin(string bodyUrl, string headUrl)
    {
        if (!setSkinnedZombie(bodyUrl, headUrl))
            return 0;

        VeryBasicLevelBuilderBehaviour.instance.addSmokePop(transform.position, 0f, true);

        m_SkinRestoreId++;
        return m_SkinRestoreId;
    }

    public void restorePerkSkin(int restoreId)
    {
        if (m_SkinRestoreId != restoreId)
            return;

        // The smoke pop shows even when no stored skin exists and setSkinnedZombie then returns
        // false.
        VeryBasicLevelBuilderBehaviour.instance.addSmokePop(transform.position, 0f, true);

        setSkinnedZombie(m_SkinBodyUrl, m_SkinHeadUrl);
    }

    public void OnGoneThroughDoorBegin()
    {
        // Only the head loses its collider as it enters the door.
        if (isHead)
        {
            collider.enabled = false;
        }
    }
    public void OnGoneThroughDoorHide()
    {
        if (m_HeadAnim)
        {
            m_HeadAnim.renderer.enabled = false;
        }
        if (m_Anim)
        {
            m_Anim.renderer.enabled = false;
        }
        if (shadow)
        {
            shadow.renderer.enabled = false;
        }
    }

    /// <summary>
    /// Parks the segment at (-1000, 0, -1000) and makes it kinematic. Unlike OnPoolRelease, it
    /// leaves the gfx renderers and sorters as they are.
    /// </summary>
    public void poolReleaseObject()
    {
        PrefabPoolBehaivour.instance.releaseObject(gameObject);

        this.enabled = false;
        transform.position = new Vector3(-1000f, 0f, -1000f);

        if (this.rigidbody)
            this.rigidbody.isKinematic = true;

        if (m_Anim)
            m_Anim.enabled = false;
        if (m_HeadAnim)
            m_HeadAnim.enabled = false;


        m_GameDirector.UnRegisterZombie(this);
    }
    public void OnPoolEnable()
    {
        m_GameDirector.RegisterZombie(this);
        // The start step is reset, so the 10-step self-collision grace applies again after reuse.
        m_StartStepId = GameDirector.stepId;
        this.enabled = true;
        if (m_Anim)
            m_Anim.enabled = true;
        if (m_HeadAnim)
            m_HeadAnim.enabled = true;

        rigidbody.isKinematic = false;
        if (collider)
            collider.enabled = true;

        if (renderer)
            renderer.enabled = true;
        if (shadow)
            shadow.renderer.enabled = true;

        // Marks that the conga holds a chicken again after reuse.
        if (isChicken)
            ZombieFollow.instance.hasChicken = true;

        for (var j = 0; j < gfxTopdownSorters.Length; j++)
        {
            gfxTopdownSorters[j].enabled = true;
        }
        for (var i = 0; i < gfxRenderers.Length; i++)
        {
            gfxRenderers[i].enabled = true;
        }
    }


    /// <summary>
    /// The full hide: disables this component, the collider, the shadow, every cached sorter and
    /// renderer, and the body animation, then parks the segment far away as kinematic.
    /// </summary>
    public void OnPoolRelease()
    {
        PrefabPoolBehaivour.instance.releaseObject(gameObject);

        this.enabled = false;
        if (gfx)
            gfx.renderer.enabled = false;
        if (collider)
            collider.enabled = false;

        if (shadow)
            shadow.renderer.enabled = false;

        for (var j = 0; j < gfxTopdownSorters.Length; j++)
        {
            gfxTopdownSorters[j].enabled = false;
        }
        for (var i = 0; i < gfxRenderers.Length; i++)
        {
            gfxRenderers[i].enabled = false;
        }
        transform.position = new Vector3(-1000f, 0f, -1000f);
        rigidbody.isKinematic = true;
        if (m_Anim)
            m_Anim.enabled = false;

        m_GameDirector.UnRegisterZombie(this);
    }


} // class
