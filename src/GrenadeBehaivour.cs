/*
 * Timed explosive. Start shows frame 1, queues the EnableMine state, reads the blast radius from
 * the SphereCollider and requests the Detonate state with detonateTimer. DetonateStart runs the
 * Shake coroutine, which wobbles the object, plays its clip, sends Damage to zombies inside the
 * radius and then calls OnDie. OnDie disables the collider, fades the clip out and destroys the
 * object. A zombieDrone entering the trigger sprays gibs and, when the mine is armed, requests
 * detonation.
 */
using System.Collections;
using pumpkin.display;
using UnityEngine;

public class GrenadeBehaivour : PumpkinBehaviour 
{
	protected MovieClipBehaviour m_Renderable;
	protected bool m_mineActivated;
	protected bool m_mineEnabled;
	public float health = 1000;
	/// <summary>
	/// Seconds value passed with each Detonate request.
	/// </summary>
	float detonateTimer = 3;
	public int damageAmount = 1000;
    public string[] triggerTags;
    /// <summary>
    /// Replaced in Start by the SphereCollider radius, so the trigger volume and the blast area
    /// match.
    /// </summary>
    protected float attackRadius = 1.0f;


	public void Start() {
		this.m_Renderable = GetComponentInChildren< MovieClipBehaviour >();
		if (this.m_Renderable) {
			this.m_Renderable.movieClip.gotoAndStop(1);
		}
		this.SetState( "EnableMine", 1 );
        SphereCollider col = GetComponent<SphereCollider>();
        this.attackRadius = col.radius;
		DoExplode();
	}

	void EnableMineStart() {
		this.m_mineEnabled = true;
		if (this.m_Renderable) {
			this.m_Renderable.movieClip.gotoAndStop(2);
		}
	}

	public void Damage(DamageInfo damage) {
		// Exact-zero check. Health 1000 hit for 1000 reaches 0 and sends OnDie once, and later
		// hits return here.
		if( this.health == 0 ) { 
			return;
		}
		this.health -= damage.damageAmount;
		if( this.health <= 0 ) {
			this.SendMessage("OnDie");
		}
	}

	public void OnTriggerEnter( Collider r ) {
        if (r.tag != "zombieDrone") {
            return;
        }
        // Gibs spray on every zombieDrone entry, before the armed and activated checks below.
        GibExplodeBehaviour.BlastGibs(base.transform.position, GibExplodeBehaviour.ZOMBIE, 8);
        GibExplodeBehaviour.BlastGibs(base.transform.position, GibExplodeBehaviour.SHRAPNEL, 8);


        if (this.m_mineActivated || !this.m_mineEnabled ) {
			return;
		}
		if( r.GetComponent< MineBehaivour >() ) { // Mines stop mines
			return;
		}

        // A null or empty triggerTags accepts any tag that gets this far.
        if (this.triggerTags != null && this.triggerTags.Length > 0) {
            bool isGoodTrigger = false;
            for (int t = 0; t < this.triggerTags.Length; t++) {
                if (this.triggerTags[t] == r.tag) {
                    isGoodTrigger = true;
                    break;
                }
            }
            if (!isGoodTrigger) {
                return;
            }
        }
		if( this.m_Renderable ) {
			this.m_Renderable.movieClip.gotoAndStop(1);
		}

		// m_mineActivated latches, so only the first valid entry requests detonation.
		if( ! this.m_mineActivated ) {
			this.m_mineActivated = true;
			this.SetState("Detonate", detonateTimer );
		}
	}

	public void DoExplode() {
		this.SetState("Detonate", detonateTimer );
	}

	public void DetonateStart() {
		
		this.StartCoroutine("Shake");
	}
	
	public void OnDie() {
		this.collider.enabled = false;
		// The fade to alpha 0 begins after a 4 second delay, and the object is destroyed when it
		// completes.
		pumpkin.tweener.Tweener.addTween( m_Renderable.movieClip, pumpkin.tweener.Tweener.Hash( "alpha", 0, "delay", 4)).OnComplete( () => { Destroy( this.gameObject ); });
	}

	IEnumerator Shake() {

       // Intensity 0.15 falling by 0.005 per frame gives 30 frames of shaking, with y held at its
       // original value.
       float shakeDecay = 0.005f;
        float shakeIntensity = 0.15f;
        Vector3 orginalPosition = transform.position;
        TopDownSortBehaivour topDownSort = this.GetComponentInChildren<TopDownSortBehaivour>();
        topDownSort.enabled = false;
        while (shakeIntensity > 0) {
            Vector3 newPos = orginalPosition + Random.insideUnitSphere * shakeIntensity;
            newPos.y = orginalPosition.y;
            transform.position = newPos;
            shakeIntensity -= shakeDecay;
            yield return null;
        }

        this.m_Renderable.movieClip.play();
        // Hits are resolved once, after the shake. A ZombieProxy forwards the damage to its
        // parent, a zombieDrone takes it itself, and other colliders get nothing.
        // DontRequireReceiver avoids errors on targets without a Damage method.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, this.attackRadius);
        for (int i = 0; i < hitColliders.Length; i++) {
            DamageInfo damage = new DamageInfo();
            damage.causeOwnerObject = this.gameObject;
            damage.causeObject = this.gameObject;
            damage.damageAmount = this.damageAmount;

            if (hitColliders[i].gameObject.tag == "ZombieProxy") {
                hitColliders[i].gameObject.transform.parent.gameObject.SendMessage("Damage", damage, SendMessageOptions.DontRequireReceiver);
            }
            else if (hitColliders[i].gameObject.tag == "zombieDrone") {
                hitColliders[i].gameObject.SendMessage("Damage", damage, SendMessageOptions.DontRequireReceiver);
            }
        }

        this.OnDie();

	}


}
