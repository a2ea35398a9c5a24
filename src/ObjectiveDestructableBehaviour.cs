/*
 * Handles a destructible objective that the snake's head rams. Each head hit while
 * isObjectiveAvailable shakes the object, counts an attack and queues civilians for the OnSpawnCiv
 * loop. At requiredAttacks it runs the Smoke sequence, which ends by destroying the object. A hit
 * while the objective is unavailable only plays a not-ready cue and shows the HUD hint.
 * isDamageActive admits one hit at a time until Shake finishes. Other effects are deflecting the
 * snake on near head-on impacts, a rotation twitch on inner, and timed speech barks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;

public class ObjectiveDestructableBehaviour : MonoBehaviour
{  
 
	public int requiredAttacks = 2;
	public int civiliansPerAttack = 3;

	public bool deflectPlayer = true;
	public bool forceCivilianSpawn = true;

	private GameObject gfx;
	 
	private bool isDamageActive = false;

	public bool isObjectiveAvailable;

	public List<GameObject> linkedGameObject = new List<GameObject>();

	public int attackCount = 0;
	public int maxCivilians = 0;

	public bool completed = false;

	public bool disableGfxSortUpdate = true;
	 
	public float spawCivilianRadius = 0f;

	public List<Vector3> preferredCivSpawnPosList = new List<Vector3>();

	public MovieClip inner;
	public MovieClip head;

	private float m_LastDeflectTime = 0f;

	public int civSpawnCount = 0;
	public int spawnCivQueueCnt = 0;

	public bool enableRotationTwitch = true;

	public string hudIcon;
	public string hudObjectiveProgressDesc;

	public GibType gibType = GibType.shapnel;
	public int gibAmount = 15;
	public int gibRounds = 1;
	public bool enforceGibMax = true;

	public float destroySmokeAmount;

	public float explosionAmount;

	public string explodeSfx;
	public string damageSfx;

	public bool removeTopDownSorter = true;

	public bool enableCurrentObjectiveHint=true;

	public GameObject linkedShadow;

	private float lastCollisionStayTime;

	protected float attackMinInterval = 1f;

	private float minInterval = 4f;
	private float maxInterval = 15f;

	private bool m_EnableBarks = false;
	public string[] barks;
	void Awake()
	{ 

		// Zero counts from the inspector fall back to 15 smoke puffs and one explosion.
		if(destroySmokeAmount == 0f) destroySmokeAmount = 15f;
		if(explosionAmount == 0f) explosionAmount = 1f;

		if(disableGfxSortUpdate)
		{
			Transform t = transform.FindChild("gfx");

			if(t)
			{
				TopDownSortBehaivour tdsb = t.GetComponent<TopDownSortBehaivour>();

				if(tdsb)
				{
					tdsb.staticRemoveOnStart = removeTopDownSorter;
				}
			}
		}

		// Get preferred civ spawn position
		for(int i=0; i < transform.childCount; i++)
		{
			// World positions of children named civspawn are recorded once here and used as
			// first-choice civilian spawn points.
			var child = transform.GetChild(i);

			if(child.name == "civspawn")
			{
				preferredCivSpawnPosList.Add( child.position );
			}
		}


	}

	void Start()
	{
		// Start expects a child named gfx. Frame 1 of inner and head is the inactive look and
		// frame 2 the active one, as setActiveObjective uses them.
		gfx = transform.FindChild("gfx").gameObject;

		var mcb = gfx.GetComponent<MovieClipBehaviour>();
		if(mcb)
		{
			inner= mcb.movieClip.getChildByName<MovieClip>("inner");
			if(inner != null)
			{
				inner.gotoAndStop(1);		
			}

			head= mcb.movieClip.getChildByName<MovieClip>("head");
			if(head != null)
			{
				head.gotoAndStop(1);		
			}
		}

		var shape= gfx.GetComponent<MovieClipBehaviour>();
		if(shape)
		{
			inner= shape.movieClip.getChildByName<MovieClip>("inner");
			if(inner != null)
			{
				inner.gotoAndStop(1);		
			}

			head= shape.movieClip.getChildByName<MovieClip>("head");
			if(head != null)
			{
				head.gotoAndStop(1);		
			}
		}


		civSpawnCount = 0;
		spawnCivQueueCnt = 0;

		StartCoroutine(OnSpawnCiv());

		if(string.IsNullOrEmpty(explodeSfx))
		{
			explodeSfx = SfxConstants.SFX_OBJECTIVE_EXPLODE_1;
		}

		if(string.IsNullOrEmpty(damageSfx))
		{
			damageSfx = SfxConstants.SFX_OBJECTIVE_EXPLODE_1;
		}



	}

	private void OnDestroy()
	{
		// safe extra stuff
		for(int i=0; i<linkedGameObject.Count; i++)
		{
			// Linked objects are destroyed together with this objective; entries already destroyed
			// are skipped.
			if(linkedGameObject[i])
				Destroy(linkedGameObject[i]);
		}

		linkedGameObject.Clear();
	}

	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.tag == "zombieDrone" && !isDamageActive)
		{  
			var zom = collision.gameObject.GetComponent<ZombieDroneBehaviour>();
			
			// Only the head segment of the snake counts as a hit; other drone segments have no
			// effect.
			if(!zom.isHead)return;


			bool instaDestroyObjective = false;

			// With the slash-through perk, the objective is driven to destruction without needing
			// further hits.
			if(SnakeController.instance.perkShashThroughDestrucables)
			{
				instaDestroyObjective = true;
			}

			// Any hit stops the random bark cycle at its next scheduled call.
			m_EnableBarks = false;

			isDamageActive = true;  

			if(instaDestroyObjective)
			{
				StartCoroutine( OnInstanceDestory());

				// Cleared at once so later hits are still handled while the perk sequence runs.
				isDamageActive = false;

			}else
			{
				StartCoroutine( Shake());

				VeryBasicLevelBuilderBehaviour.instance.addSmokePop( zom.transform.position, 0.1f);
			}



			int cnt= collision.contacts.Length;

			// Deflect player when hitting objective wall 
			if(deflectPlayer && cnt > 0)
			{

				// With unit vectors, a dot product d gives dp = -d - 1, and 2 - |dp| < 0.1 holds
				// only when d is above 0.9. So d = 1 gives dp = -2 and deflects, while d = -1
				// gives dp = 0 and does not.
				float dp = -Vector3.Dot(SnakeController.instance.m_PlayerMoveVec, collision.contacts[0].normal) - 1;
				
				float dotMag = 0.1f;  
				
				if(2 - (Mathf.Abs(dp)) < dotMag)
				{ 
					Vector3 dv = Vector3.zero;

					for(int i=0; i<collision.contacts.Length; i++)
					{
						dv += collision.contacts[i].normal;
					}

					// Averages the contact normals into one direction for the deflection.
					dv.x /= cnt;
					dv.y /= cnt;
					dv.z /= cnt;

					doDeflectPlayer (dv); 
				}
			}
		}
	}

	IEnumerator OnInstanceDestory()
	{
		while(attackCount < requiredAttacks)
		{

			attackCount += 1;
			
			StartCoroutine( Shake());

			yield return new WaitForSeconds(1f);
		}
	}
 
	private void doDeflectPlayer(Vector3 nornal)
	{ 
		if(!GameConfigVO.instance.enabledDeflectPlayer) return;

		// Allows at most one deflection every two seconds.
		if(Time.time - m_LastDeflectTime < 2f)
			return;


		m_LastDeflectTime = Time.time;

		// An x component wins and pushes the snake randomly along plus or minus z; otherwise a z
		// component sends it along plus or minus x. A purely vertical normal deflects nothing but
		// still restarts the cooldown.
		if(Mathf.Abs(nornal.x) > 0.01f)
		{
			var deflectVec = new Vector3(0f, 0f, (Random.Range(0,100) < 50? 1 : -1));

			SnakeController.instance.setNextMoveDeflection(deflectVec, 1f);

		}else if(Mathf.Abs(nornal.z) > 0.01f)
		{
			var deflectVec = new Vector3( (Random.Range(0,100) < 50? 1 : -1), 0f,0f);

			SnakeController.instance.setNextMoveDeflection(deflectVec, 1f);
		}
		 
	}

	private IEnumerator Shake()
	{
		// Intensity drops by 0.005 per frame from 0.25, so the shake lasts about 50 frames.
		float shakeDecay = 0.005f;
		float shakeIntensity = 0.25f;

		Vector3 orginalPosition = transform.position;

		if(!isObjectiveAvailable)
		{
			GameObject.Find("XAnim").SendMessage("ShowNoTweenIn");  
			GameSoundManager.instance.playSfx(SfxConstants.SFX_OBJECTIVE_NOT_READY_1, 1f);

		}

		// Play hit sfx
		GameSoundManager.instance.playSfx(damageSfx, 1f);



		if(isObjectiveAvailable)
		{
			while(shakeIntensity > 0f)
			{ 
				Vector3 newPos = orginalPosition + Random.insideUnitSphere * shakeIntensity;
				
				// The object jitters only horizontally; its height stays put.
				newPos.y = orginalPosition.y;
				
				transform.position = newPos;
				
				shakeIntensity -= shakeDecay; 
				
				yield return null;
			}
		}

		// Clearing this lets the next head hit through.
		isDamageActive = false;

		if(!isObjectiveAvailable)
		{
			if(enableCurrentObjectiveHint)
			{ 
				HUD.instance.showCurrentProgressObjectiveHint();
			}

			yield break;
		}

		// Example with requiredAttacks 2: the first counted hit barks and the second destroys the
		// objective.
		attackCount += 1;

		if(attackCount >= requiredAttacks)
		{
			doObjectiveDestroy();
		}else if (barks !=null && barks.Length>0)
		{
			bark(barks[Random.Range(0, barks.Length)]);
		}

		// A maxCivilians of zero means no cap on queued civilians.
		if(civSpawnCount < maxCivilians  || maxCivilians == 0)
		{
			 
			spawnCivQueueCnt += civiliansPerAttack;
		}
		 
	}
	 

	public void doObjectiveDestroy()
	{
		if(completed)return;

		doObjectiveDestroyImpl();
	}


	public void doObjectiveDestroyImpl()
	{
		// The collider goes off first so no further hits reach OnCollisionEnter while the
		// destruction plays.
		collider.enabled = false;
		
		StartCoroutine( Smoke(true));
		
		completed = true;
		
		// Play destroyed sfx

		GameSoundManager.instance.playSfx(explodeSfx, 1f);
	}

	private IEnumerator OnSpawnCiv()
	{
		while(true)
		{
			// Each pass waits a frame, waits out any pause, then waits one second, and spawns at
			// most one civilian.
			yield return null;

			if(PauseManager.g_GamePaused)
				yield return StartCoroutine(PauseManager.waitPaused());
	
			yield return new WaitForSeconds(1f);

			if(spawnCivQueueCnt > 0 && !completed)
			{
				 
				CivilianNPC npc = null;

				// Attmpt #1 try to spawn on pre defined civ spawn positions
				if(preferredCivSpawnPosList.Count > 0)
				{
					var spawnPos = preferredCivSpawnPosList[Random.Range(0, preferredCivSpawnPosList.Count)];

					npc = VeryBasicLevelBuilderBehaviour.instance.spawnRandomCivilianAtPos( spawnPos, true, true, 0.4f );
				}

				// Attempt to spawn surround object pos

				if(!npc)
				{
					// Fallback radius is the larger of the collider's x and y extents plus 0.6;
					// for example, extents 1 and 0.5 give 1.6.
					float spawnRad = spawCivilianRadius > 0 ? spawCivilianRadius :
						(Mathf.Max(collider.bounds.extents.x, collider.bounds.extents.y) + 0.6f);

					// Rotates an up vector of that length randomly and flattens it to y = 0, so
					// the point lies at most spawnRad away horizontally.
					var spawnPos = transform.position + Random.rotation * (Vector3.up * spawnRad);
					

					spawnPos.y = 0;
					
					npc = VeryBasicLevelBuilderBehaviour.instance.spawnRandomCivilianAtPos( spawnPos, true, true, 0.4f );
				}
				
				// Counters change only on a successful spawn, so a failed attempt is retried one
				// second later.
				if(npc)
				{

					VeryBasicLevelBuilderBehaviour.instance.addSmokePop( npc.transform.position);
					 
					civSpawnCount++;
					
					spawnCivQueueCnt--;
				}


			}

		}
	}

	private IEnumerator Smoke( bool destroyOnComplete=false)
	{
		
		var offsetPosition = transform.position;
		
		// This loop and the explosion loop use up destroySmokeAmount and explosionAmount, so a
		// second run skips both. With the default 15 puffs at 0.05 s each, the smoke lasts about
		// 0.75 s.
		while(destroySmokeAmount > 0)
		{
			
			var SmokeFX = ExplosionBehaivour.create( GameConstants.FX_SMOKE_POP_PREFAB, 0);

			SmokeFX.transform.position = offsetPosition + Random.insideUnitSphere * 0.8f;
			
			destroySmokeAmount--;
			
			yield return new WaitForSeconds(0.05f);
		}

		if(destroyOnComplete)
		{
			// Hides the graphic after the smoke so the explosions and gibs play over an empty
			// spot.
			gfx.renderer.enabled = false;
		}

		while(explosionAmount > 0)
		{
			var explosionFx = (GameObject)Instantiate(Resources.Load("prefabs/military/explosion") );
			
			explosionFx.transform.position = offsetPosition + Random.insideUnitSphere * 0.8f;
			
			explosionAmount--;
			
			yield return new WaitForSeconds(0.05f);
		}

		Debug.LogWarning("linkedShadow=" + linkedShadow);

		if(linkedShadow)
		{
			Tweener.addTween( linkedShadow, Tweener.Hash("scale", Vector3.zero));
		}

		// blast gibs
		for(int i=0; i < gibRounds; i++)
		{
			GibExplodeBehaviour.BlastGibs(transform.position, this.gibType, gibAmount, enforceGibMax); 
			yield return new WaitForSeconds(0.5f);
		}

		if(destroyOnComplete)
		{
			Destroy(gameObject);
		}
	}

	public void setActiveObjective(bool setting)
	{
		if(head != null)
		{
			// Frame 2 is the active look and frame 1 the inactive one.
			head.gotoAndStop(setting == false ? 1 : 2);		
		}
		
		if(inner != null)
		{
			inner.gotoAndStop(setting == false ? 1 : 2);		
		}
	}


	public void setActiveRotationTwitch()
	{
		if(!enableRotationTwitch)
			return;

		nextTwitch0();

	}


	private void nextTwitch0()
	{
		if(inner == null)return;

		// This is the integer overload of Random.Range, so the delay is 0, 1 or 2 seconds.
		float t = Random.Range(0,3);

		// Tweens inner to a small positive rotation; nextTwitch1 then swings it negative, and each
		// completion starts the other, so the twitch repeats.
		Tweener.addTween( inner, Tweener.Hash("rotation", Random.Range(0.5f, 2.6f), "time", 0.25f, "transition", Tweener.TransitionType.linear, "delay", t)).OnComplete(nextTwitch1);
	}

	private void nextTwitch1()
	{
		if(inner == null)return;

		Tweener.addTween( inner, Tweener.Hash("rotation", -Random.Range(0.5f, 2.6f), "time", 0.25f, "transition", Tweener.TransitionType.linear)).OnComplete(nextTwitch0);
	}

	public void setRandomBarks(string[] barksIn)
	{
		m_EnableBarks = true;

		barks = barksIn;

		// Waits a random 4 to 15 seconds before the first bark; _OnBark keeps rescheduling itself
		// at the same spacing.
		float n = Random.Range(minInterval, maxInterval);

		Invoke("_OnBark", n) ;
	}

	private void _OnBark()
	{
		// A head hit clears m_EnableBarks, which ends the chain here.
		if(!m_EnableBarks)return;


		if(barks==null || barks.Length <= 0) return;
		
		bark(barks[Random.Range(0, barks.Length)]);
		
		float n = Random.Range(minInterval, maxInterval);
		
		Invoke("_OnBark", n) ;
	}

	public void bark(string msg)
	{
		// The small z offset moves the bubble off the object's center; it lasts 2 seconds at
		// priority 0 and is parented to this object.
		Vector3 o = new Vector3(0,0,0.19f);

		NarritiveSpeechBehaviour.speechBubble( transform.position + o, msg, 2f, gameObject );
	}


	
}
