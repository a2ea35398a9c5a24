/*
 * Populates a level inside a bounds box read from the level-bounds object's collider, placing
 * objects at y = 0. It fills the civilian prefab list, warms the prefab pool and places civilians
 * at random collision-free XZ positions. It can place them all at once or as coroutines that
 * spread the attempts over fixed steps. Each random search picks a point inside the bounds, tests
 * it with a physics overlap and retries up to a failure budget. It also spawns smoke-pop effects
 * and picks an exit gate position, preferring tagged hint objects farthest from the snake head.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VeryBasicLevelBuilderBehaviour : MonoBehaviour {
	private static VeryBasicLevelBuilderBehaviour _instance;
	
	public	Bounds m_BoundsRestriction;
	
	/// <summary>
	/// Simple Instance singleton
	/// </summary>
	public static VeryBasicLevelBuilderBehaviour instance{
		
		get{
			// Looks up the scene object on first use and caches it; a destroyed instance is
			// searched for again, and the result is null if none exists.
			if( !_instance )
				_instance = (VeryBasicLevelBuilderBehaviour)FindObjectOfType( typeof(VeryBasicLevelBuilderBehaviour) );
			return _instance;
		}
	}
	
	
	public List<string> availableCivilians = new List<string>();
	
	public bool defaultPreloadAllCivilians = true;
	
	void Awake(){
		GameObject o = GameObject.Find( GameConstants.OBJECT_LEVEL_BOUNDS_NAME);
		// Requires that named object with a collider. The rebuilt box keeps the collider's XZ
		// extent but spans Y from -5000 - 49999.5 to -5000 + 49999.5, so Contains only tests X and
		// Z for points at y = 0.
		m_BoundsRestriction = o.collider.bounds;		
		
		// move upper to some min value
		m_BoundsRestriction = new Bounds(
			new Vector3( m_BoundsRestriction.center.x, -5000, m_BoundsRestriction.center.z),
			new Vector3( m_BoundsRestriction.size.x, 99999, m_BoundsRestriction.size.z));
		
	}
	
	// Use this for initialization
	void Start () {
		// Names run from prefabs/civi_1 to prefabs/civi_N, where N is TOTAL_CIVILIAN_PREFABS.
		if( defaultPreloadAllCivilians ){
			for(int a=0;a<GameConstants.TOTAL_CIVILIAN_PREFABS;a++){
				availableCivilians.Add("prefabs/civi_"+ (a+1));
			}
		}
		
		// warm up the prefab pool
		List<GameObject> warmupList = new List<GameObject>();
		// Each prefab is instanced four times before any is released, so four separate objects per
		// prefab exist at once; N prefabs give 4N clones.
		for(int j=0;j<4;j++){
			for( int i=0;i<availableCivilians.Count;i++){
				GameObject clone = PrefabPoolBehaivour.instance.instancePrefab( availableCivilians[ i ]);
				warmupList.Add(clone);
			}
		}
		for( int i=0;i<warmupList.Count;i++){
			// Each clone needs a poolReleaseObject receiver; SendMessage reports an error when
			// there is none.
			warmupList[i].SendMessage( "poolReleaseObject");
		}
	}
	
	// effect only graphical
	public GameObject addSmokePop( Vector3 pos, float randOffset = 0.0f, bool playSfx = true ){
		
		
		if( randOffset > 0 ){
			float originalHeight = pos.y;
			// Rotating an up vector of length randOffset at random and then restoring y leaves a
			// horizontal offset of at most randOffset.
			pos += Random.rotation * ( Vector3.up * randOffset);
			pos.y = originalHeight;
		}
		
		GameObject smokePopFx= ExplosionBehaivour.create( GameConstants.FX_SMOKE_POP_PREFAB, 0 );
		smokePopFx.transform.position = pos;
		
		if( playSfx )
			GameSoundManager.instance.playSfxMinTime( SfxConstants.SFX_MAP_PROGRESS_SMOKE_POP, 0.3f);
		
		return smokePopFx;
	}
	
	/// <summary>
	/// Coroutine that makes four pops delaySec apart, each jittered within 0.8 units around pos.
	/// </summary>
	IEnumerator doSmokePopAnim( Vector3 pos, float randOffset = 0.0f, bool playSfx = true, float delaySec = 0.5f ){
		
		float smokeAmount = 4;
		Vector3 offsetPosition = pos;
		while( smokeAmount > 0 ){
			
			if( playSfx )	
				GameSoundManager.instance.playSfxMinTime( SfxConstants.SFX_MAP_PROGRESS_SMOKE_POP, 0.3f);
			
			GameObject SmokeFX= ExplosionBehaivour.create( GameConstants.FX_SMOKE_POP_PREFAB, 0 );
			SmokeFX.transform.position = offsetPosition + Random.insideUnitSphere * 0.8f;
			smokeAmount--;
			yield return new WaitForSeconds( delaySec );
		}
	}
	
	
	
	
	// result position in XZ space
	public bool getRandomFreePlacePos( ref Vector3 posOut, float radius = 0.5f,  List<Vector3> reservedList = null ){
		// Up to 1024 failures are retried; the 1025th returns false and leaves posOut unchanged.
		int maxIter = 1024;
		
		Vector3 tmpPos;
		while(true){
			tmpPos = new Vector3( Random.Range(m_BoundsRestriction.min.x, m_BoundsRestriction.max.x), 0, Random.Range( m_BoundsRestriction.min.z, m_BoundsRestriction.max.z) );
			
			Collider[] hitColliders = Physics.OverlapSphere( tmpPos, radius);
			bool fail = false;
			// Any collider within radius rejects the point; otherwise a reserved point at or
			// within radius rejects it.
			if( hitColliders.Length >0)
				fail = true;
			else if( reservedList != null){
				for(int i=0;i<reservedList.Count;i++){
					Vector3 d = (tmpPos - reservedList[i]);
					if( d.magnitude <= radius ) {
						fail= true;
						break;
					}
				}
			}
			
			if( !fail)
				break;
			
			maxIter --;
			if( maxIter < 0){
				return false;
			}
		}
		
		posOut = tmpPos;
		
		return true;
	}
	
	
	public List<CivilianNPC> PlaceHumans( int amount, bool addSpawnEffect = false, bool hitTest = true, string[] customPrefabs = null ){
		List<CivilianNPC> res = new List<CivilianNPC>();
		// One failure budget covers the whole call: after 1025 blocked positions the loop stops
		// and returns fewer than amount civilians.
		int maxIter = 1024;
		for( int i=0;i<amount;i++){
			Vector3 pos = new Vector3( Random.Range(m_BoundsRestriction.min.x, m_BoundsRestriction.max.x) , 0, Random.Range( m_BoundsRestriction.min.z, m_BoundsRestriction.max.z) );
			
			if (Physics.CheckSphere (pos, 0.4f)) {
				// Undoes the increment so that a blocked position does not use up one of the
				// requested civilians.
				i--;
				maxIter--;
				if (maxIter < 0)
					break;
				continue;
			}
			
			string p;
			if( customPrefabs == null)
				p = availableCivilians[Random.Range(0, availableCivilians.Count)];
			else
				p = customPrefabs[Random.Range(0, customPrefabs.Length)];
			
			GameObject o = PrefabPoolBehaivour.instance.instancePrefab( p );
			
			// Drops the first 8 characters, the prefabs/ prefix, so prefabs/civi_3 becomes civi_3;
			// a name shorter than 8 characters makes Remove throw.
			p = p.Remove(0, 8);
			
			o.name = p;
			o.transform.position = pos;
			
			if( addSpawnEffect ){
				addSmokePop( pos );
			}
			
			// Adds a null entry if the prefab has no CivilianNPC.
			CivilianNPC civi = o.GetComponent<CivilianNPC>();
			res.Add( civi );
		}
		return res;
	}
	

	public IEnumerator PlaceHumansCo( List<CivilianNPC> result, int amount = 1, bool addSpawnEffect = false, bool hitTest = true, string[] customPrefabs = null ){
		
		// Results go into the caller's list because a coroutine cannot return them; a null list
		// still places civilians.
		if( result != null )
			result.Clear();
		
		int maxIter = 1024;
		for(int i=0;i<amount;i++){
			
			Vector3 pos = new Vector3( Random.Range(m_BoundsRestriction.min.x, m_BoundsRestriction.max.x) , 0, Random.Range( m_BoundsRestriction.min.z, m_BoundsRestriction.max.z) );
			
			if (Physics.CheckSphere (pos, 0.4f)) {
				i--;
				maxIter--;
				if (maxIter < 0)
					break;
				// Waiting one fixed step after each failure or placement spreads up to 1024
				// retries across frames.
				yield return new WaitForFixedUpdate();
				continue;
			}
			
			string 	p;
			if( customPrefabs == null)
				p = availableCivilians[Random.Range(0, availableCivilians.Count)];
			else
				p = customPrefabs[Random.Range(0, customPrefabs.Length)];
			
			GameObject o = PrefabPoolBehaivour.instance.instancePrefab( p );
			p = p.Remove(0, 8);
			o.name = p;
			o.transform.position = pos;
			
			if( addSpawnEffect ){
				addSmokePop( pos );
			}
			
			CivilianNPC civi = o.GetComponent<CivilianNPC>();
			if( result != null )
				result.Add( civi );
			
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Returns null when the sphere is blocked or the point lies outside the bounds; the bounds
	/// test is skipped when the bounds have no X or Z size.
	/// </summary>
	public CivilianNPC spawnRandomCivilianAtPos( Vector3 pos, bool colisionCheck = false, bool checkLevelBounds= true, float sphereRad = 0.4f){
		pos.y= 0f;
		
		if( colisionCheck ){
			if (Physics.CheckSphere (pos, sphereRad))
				return null;
		}
		
		if( checkLevelBounds){
			if( m_BoundsRestriction.size.x > 0 && m_BoundsRestriction.size.z > 0 )
			if( !m_BoundsRestriction.Contains( pos )){
				return null;
			}
		}
		
		string prefabName = availableCivilians[Random.Range(0, availableCivilians.Count)];
		GameObject o = PrefabPoolBehaivour.instance.instancePrefab( prefabName );
		
		// Unlike PlaceHumans, this keeps the full prefab path as the name.
		o.name = prefabName;
		o.transform.position = pos;
		
		return o.GetComponent<CivilianNPC>();
	}
	
	 /// <summary>
	 /// The chosen position comes back through boxedResult, which callers read after the coroutine
	 /// finishes.
	 /// </summary>
	 public IEnumerator PlaceBestExitGatePosition( List<Vector3> boxedResult, float rad ){
		
		int maxIter = 1024;
		boxedResult.Clear();
		
		// first go with hints if any
		GameObject[] portalHints = GameObject.FindGameObjectsWithTag("portalHint");
		if( portalHints.Length > 0 ){
			// Rescans every hint on each pass until one is chosen; the hint phase exits only
			// through yield break.
			while(true){
				yield return new WaitForFixedUpdate();
				List<GameObject> freeHints = new List<GameObject>();
				for(int i=0;i<portalHints.Length;i++){
					yield return new WaitForFixedUpdate();
					Vector3 pos = portalHints[i].transform.position;
					// A blocked hint is skipped. The shared maxIter ends this pass's scan early
					// once 1025 hints have been blocked in total.
					if( Physics.CheckSphere(pos, rad) ){
						maxIter--;
						if (maxIter < 0)
							break;
						yield return new WaitForFixedUpdate();
						continue;
					}
					freeHints.Add( portalHints[i]);
				}
				
				// When every hint is blocked, hints farther than rad from the snake head count as
				// free instead.
				if( freeHints.Count <= 0 ){
					Vector3 headPos = SnakeController.instance.currentHead.gameObject.transform.position;
					for(int i=0;i<portalHints.Length;i++){
						Vector3 p2 = portalHints[i].transform.position;
						Vector3 d = p2 - headPos;
						
						if( d.magnitude > rad){
							freeHints.Add( portalHints[i]);
						}
					}
				}
				
				// Picks the free hint farthest from the snake head; with no current head the pass
				// repeats.
				if( freeHints.Count > 0 && SnakeController.instance.currentHead){
					
					float maxDist = -1;
					GameObject maxFreeHint = null;
					
					// search from all free, max distance from snake
					Vector3 headPos = SnakeController.instance.currentHead.gameObject.transform.position;
					for(int i=0;i<freeHints.Count;i++){
						Vector3 p2 = freeHints[i].transform.position;
						Vector3 d = p2 - headPos;
						
						float dist = d.magnitude;
						if( dist > maxDist){
							maxDist = dist;
							maxFreeHint = freeHints[i];
						}
					}
					
					if( maxFreeHint ){						
						boxedResult.Add( maxFreeHint.transform.position );
						yield break;
					}
				}
			}
		}
		
		
		
		while( maxIter >= 0){
			yield return new WaitForFixedUpdate();
			
			// The range is inset by rad on each side, so a sphere of radius rad fits inside the
			// bounds in XZ.
			Vector3 pos = new Vector3( Random.Range(m_BoundsRestriction.min.x + rad, m_BoundsRestriction.max.x - rad) , 0, Random.Range( m_BoundsRestriction.min.z + rad, m_BoundsRestriction.max.z - rad) );
			
			if (Physics.CheckSphere (pos, rad)) {
				maxIter--;
				if (maxIter < 0)
					break;
				
				yield return new WaitForFixedUpdate();
				continue;
			}
			
			boxedResult.Add( pos );	
			break;
		}
		
		
		// The bounds centre at y = 0 is appended after the random search in every case. A found
		// random position sits at index 0 with the centre after it; when the retries run out, the
		// centre is the only entry.
		Vector3 defaultPos = m_BoundsRestriction.center;
		defaultPos.y = 0;
		boxedResult.Add( defaultPos );
		
	}
}
