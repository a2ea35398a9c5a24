/*
 * Runs a pooled landmine. Awake finds the gfx and explosion sprite children, Start carves flash
 * and decal animations out of the gfx sheet, and initFromPool resets state each time the pool
 * hands the object out. A matching trigger entry, DoExplode or DoChainedExplode starts the
 * DetonateStart coroutine. After a delay it shows the explosion, damages or kills what lies within
 * attackRadius and chains into nearby mines, then shrinks the graphic and returns the object to
 * the pool. The detonating flag allows one detonation per use, and m_mineActivated and
 * m_mineEnabled gate trigger entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;

public class MineBehaivour : DropableObjectBehaviour
{ 

	/// <summary>
	/// When null or empty, any collider can set the mine off; otherwise the collider's tag must
	/// equal one of these entries exactly.
	/// </summary>
	public string[] triggerTags; 

	protected SpriteSheetMovieClipBehaviour m_Renderable;
	protected SpriteSheetMovieClipBehaviour m_ExplosionRenderable;
	protected TopDownSortBehaivour m_TopdownSort;

	public bool m_mineActivated = false;

	public bool m_mineEnabled = false;

	public float health = 1000f;

	public bool detonating = false;

	protected float m_StartTime;

	protected int m_FlashAnim;

	protected int m_DecalAnim;

	protected AnimSpriteSheet spriteSheet;

	public bool statDisarmed =false;

	/// <summary>
	/// Delay used by DoExplode, so a direct trigger explodes almost at once, unlike the 0.1 to 1
	/// second stagger of chained mines.
	/// </summary>
	private float detonateTimer = 0.01f;

	public int damageAmount = 1000;
	public bool enableDamage = true;
	public float attackRadius = 1f;

	void Awake()
	{ 
		m_Renderable = transform.FindChild("gfx").GetComponent<SpriteSheetMovieClipBehaviour>();

		m_ExplosionRenderable = transform.FindChild("explosion").GetComponent<SpriteSheetMovieClipBehaviour>();

		m_TopdownSort = m_Renderable.GetComponent<TopDownSortBehaivour>();

	}

	void Start()
	{
		spriteSheet = m_Renderable.spriteSheet;

		m_FlashAnim = spriteSheet.addAnim("flash");

		m_DecalAnim = spriteSheet.addAnim("decal");

		// Start expects the sheet's active animation to hold at least three frames: frames 0 and 1
		// become the flash loop and frame 2 the decal left after the blast.
		var spin_frames = spriteSheet.activeAnim.frameIDs;

		var anim = spriteSheet.anims[m_FlashAnim];

		anim.frameIDs = new int[]{spin_frames[0], spin_frames[1]};

		// The edited entry is assigned back into anims so playAnim uses the new frame list.
		spriteSheet.anims[ m_FlashAnim ] = anim;

		anim = spriteSheet.anims[ m_DecalAnim ];

		anim.frameIDs = new int[]{spin_frames[2]};

		spriteSheet.anims[ m_DecalAnim ] = anim;

		m_mineEnabled = true;

		initFromPool();

		 

	}

	private void initFromPool()
	{

		m_StartTime = Time.time;

		m_mineActivated = false;

		enabled = true;

		if(m_Renderable)
		{ 
			m_Renderable.enabled = true;

			// Detonation shrinks the graphic to zero scale, so a reused mine must be restored to
			// full size here.
			m_Renderable.transform.localScale = Vector3.one;
		}

		if(m_ExplosionRenderable)
		{
			m_ExplosionRenderable.renderer.enabled = false;
			m_ExplosionRenderable.enabled = false;

			m_ExplosionRenderable.spriteSheet.setFrame( 0 );
		}

		spriteSheet.playAnim( m_FlashAnim );

		m_mineActivated = false;
		m_mineEnabled = true;
		detonating = false;
		statDisarmed = false;
	}

	/// <summary>
	/// Colliders stay off after poolReleaseObject, because initFromPool does not touch them, until
	/// this runs.
	/// </summary>
	public void setLanded()
	{
		setCollidersEnabled(true);
	}

	public void setCollidersEnabled(bool setting)
	{
		SphereCollider sphere = gameObject.GetComponent<SphereCollider>();
		if(sphere)
			sphere.enabled = setting;

		CapsuleCollider capsule = gameObject.GetComponent<CapsuleCollider>();
		if(capsule)
			capsule.enabled = setting;
	}

	public void Damage (DamageInfo damage)
	{
		if(health == 0f)
			return;

		// Example: at 1000 health a 400 hit leaves 600, and a further 700 leaves -100, which sends
		// OnDie to this object's components.
		health -= damage.damageAmount;

		if ( health <= 0f )
		{
			SendMessage ("OnDie");
		}
	}
 
	public void OnTriggerEnter(Collider r)
	{ 
		if( triggerTags!=null && triggerTags.Length > 0)
		{
			bool matches = false;
			for(int i=0; i<triggerTags.Length; i++)
			{ 
				if(triggerTags[i] == r.tag)
				{
					matches = true;
					break;
				}
			}

			if(!matches)return; 
		}
		 

		// This gate runs after tag filtering: an already triggered or disabled mine ignores all
		// entries.
		if( m_mineActivated || !m_mineEnabled) return;

		if(r.GetComponent<MineBehaivour>()) return; // only mine collides with another mine

		if( !m_mineActivated )
		{
			m_mineActivated = true;

			GibExplodeBehaviour.BlastGibs( transform.position, "prefabs/gibs/gibletZombie", 8, true);

			GibExplodeBehaviour.BlastGibs( transform.position, "prefabs/gibs/debrisShrapnel", 8, true);

			DoExplode();
		}
	}

	public void DoExplode()
	{
		if(detonating) return;

		detonating = true;

		StartCoroutine(DetonateStart(detonateTimer, 0));
	}

	public void DoChainedExplode(int chainCnt)
	{
		// Chain depth cap: the first mine detonates at depth 0 and each chained one passes depth +
		// 1, so at most eight links follow the first.
		if(chainCnt > 8)
			return;

		if(detonating)return;

		detonating = true;

		// The random delay staggers neighbouring mines so they do not all explode in the same
		// frame.
		StartCoroutine(DetonateStart(Random.Range(0.1f, 1f), chainCnt));
	}

	public IEnumerator DetonateStart(float delay, int chainCnt = 0)
	{
		detonating = true;

		yield return new WaitForSeconds( delay );

		m_Renderable.enabled = true;

		CameraFollowBehaivour.instance.shake( 0.25f, 0.005f );

		spriteSheet.playAnim( m_DecalAnim );

		layerId = 0;

		// This mine's own colliders go off before the overlap query below, so it does not find
		// itself among the hits.
		setCollidersEnabled(false);

		if(m_ExplosionRenderable)
		{
			m_ExplosionRenderable.renderer.enabled = true;
			m_ExplosionRenderable.enabled = true;

			m_ExplosionRenderable.spriteSheet.setFrame( 0 );
		}

		HUD.instance.m_LevelStats.minesDetonated++;

		if(enableDamage)
		{ 
			Collider[] hitZombies = Physics.OverlapSphere(transform.position, attackRadius);
			
			foreach (Collider other in hitZombies)
			{
				DamageInfo dmgInfo = new DamageInfo();
				dmgInfo.causeOwnerObject = gameObject;
				dmgInfo.causeObject = gameObject; 
				dmgInfo.damageAmount = damageAmount;

				// ZombieProxy colliders sit on a child, so damage goes to the parent object.
				// Drones take damage directly, mines chain instead of taking damage, and civilians
				// are killed outright whatever damageAmount is.
				if(other.gameObject.tag == "ZombieProxy") 
				{  
						
					other.gameObject.transform.parent.gameObject.SendMessage("Damage", dmgInfo, SendMessageOptions.DontRequireReceiver); 
				}else if(other.gameObject.tag == "zombieDrone") 
				{  
					other.gameObject.SendMessage("Damage", dmgInfo, SendMessageOptions.DontRequireReceiver); 
				}else if(other.gameObject.tag == "Mine") 
				{ 	

					var otherMine = other.gameObject.GetComponent<MineBehaivour>();
					otherMine.DoChainedExplode(chainCnt +1);

				}else if(other.gameObject.tag == "civilian") 
				{ 	
					
					var civ = other.gameObject.GetComponent<CivilianNPC>();

					civ.OnSpecialKill();
				}

			}

		}

		GameSoundManager.instance.playSfx(SfxConstants.SFX_MINE_EXPLODE, 1f);

		// The decal stays on the ground for ten seconds before it shrinks away.
		yield return new WaitForSeconds(10f);

		if(m_Renderable)
		{

			float t = 0f;

			var fromScale = m_Renderable.transform.localScale;

			var toScale = Vector3.zero;

			var waitYield = new WaitForEndOfFrame();

			while(t < 1)
			{
				yield return waitYield;

				// t grows by twice the frame time, so the shrink to zero takes about half a
				// second, for example about 30 frames at 60 fps.
				t += Time.deltaTime * 2f;

				m_Renderable.transform.localScale = Vector3.Lerp(fromScale, toScale, t);


			}
		}

		 

		poolReleaseObject();

	}

	/// <summary>
	/// Kills civilians standing within attackRadius of where the mine is dropped; other colliders
	/// in range are left alone.
	/// </summary>
	public void onDropKillOverlappingCivs() {

		Collider[] hitZombies = Physics.OverlapSphere(transform.position, attackRadius);
		
		foreach (Collider other in hitZombies)
		{
			DamageInfo dmgInfo = new DamageInfo();
			dmgInfo.causeOwnerObject = gameObject;
			dmgInfo.causeObject = gameObject; 
			dmgInfo.damageAmount = damageAmount;
			
			if(other.gameObject.tag == "civilian") 
			{  
				var civ = other.gameObject.GetComponent<CivilianNPC>();
				
				civ.OnSpecialKill();
			}
			
		} 
	}


	/// <summary>
	/// Write-only: pushes the draw layer into the sort component and marks it dirty so it sorts
	/// again.
	/// </summary>
	public int layerId
	{
		set
		{
			if(m_Renderable)
			{
				m_TopdownSort.layerId = (float)value;
				
				m_TopdownSort.isDirty = true;
			}else
			{
				Debug.LogError("!m_TopdownSort");
			}
		}
	}

	public void OnPoolEnable()
	{
		initFromPool();
	}


	public void poolReleaseObject()
	{ 
		// Stopping coroutines first keeps an unfinished detonation from running on after the
		// object is back in the pool.
		StopAllCoroutines();

		if(m_Renderable)
		{
			m_Renderable.enabled = false;
		}

		enabled = false;

		setCollidersEnabled(false);

		PrefabPoolBehaivour.instance.releaseObject( gameObject);
	}

}
