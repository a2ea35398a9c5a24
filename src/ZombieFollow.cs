/*
 * Keeps a chain of zombies trailing a head, snake style. The head comes from the pool, using
 * either the player's skin template or a civilian-to-prefab map, and each picked-up civilian adds
 * a pooled drone at the tail. Update records the head's path as breadcrumbs spaced segmentSpacing
 * apart. It places each follower by interpolating between neighbouring breadcrumbs and turns its
 * animation toward the point ahead. ResetHead promotes the first follower to head, and
 * DestroySegments sends every drone its destroy message one at a time. Start must run before any
 * creation call, because it finds the SnakeController and camera follower and fills the prefab
 * lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin.swf;

public class ZombieFollow : PausableMonoBehaviour
{	
	
    public static string ZOMBIE_DRONE_1 = "prefabs/ZombieDrone1";
	public static string ZOMBIE_DRONE_2 = "prefabs/ZombieDrone2";
	public static string ZOMBIE_DRONE_3 = "prefabs/ZombieDrone3";
	public static string ZOMBIE_DRONE_4 = "prefabs/ZombieDrone4";
	public static string ZOMBIE_CHICKEN_1 = "prefabs/ZombieChicken";

	/// <summary>
	/// Found with FindObjectOfType on first access and cached; if the scene has none, it stays null
	/// and the search repeats on the next access.
	/// </summary>
	private static ZombieFollow _instance;

	public static ZombieFollow instance
	{
		get {
			if( _instance == null) {
				_instance = (ZombieFollow) FindObjectOfType(typeof(ZombieFollow));
			}
			return _instance;
		}	
	}
	
	public Transform head = null;
	/// <summary>
	/// segments and zombieGOs are parallel lists: index i in each is the same follower, and the
	/// head is in neither.
	/// </summary>
	public List<Transform> segments;
	public List<ZombieDroneBehaviour> zombieGOs;
	public List<string> dronePrefabs;
	float zombieAngle;
	Vector3 droppedAcornEndPos;
	Vector3 delta;
	/// <summary>
	/// Distance the head has moved past breadcrumbs[0]; after Update's shift it keeps only the
	/// remainder below segmentSpacing.
	/// </summary>
	float headDisplacement = 0f;
	
	/// <summary>
	/// Both "chicken_normal" and "prefabs/chicken_normal" map to the chicken prefab, so either form
	/// of the name resolves.
	/// </summary>
	public Dictionary<string, string> civilianToZombieDictionary = new Dictionary<string, string>( );
	public Vector3 removeZombiePosition;
	public bool flagRemoveZombie = false;

	/// <summary>
	/// breadcrumbs[0] is the head's last recorded point and breadcrumbs[i+1] is the anchor for
	/// segments[i]. It stays null until a creation method runs, so Update and ResetHead depend on
	/// one of those having been called first.
	/// </summary>
	private List<Vector3> breadcrumbs = null;

	/// <summary>
	/// Update divides by this value and takes the remainder against it, so it must be above zero.
	/// </summary>
	public float segmentSpacing;

	private SnakeController m_SnakeController;
	private CameraFollowBehaivour m_CameraFollowBehaviour;
	public bool snakeDeathSplatmode = false;

	public bool pauseSnake = false;
	
	public bool hasChicken = false;
	protected float g_LastGroanSfx = 0;
	public bool enableZombieGroanSfx = true;
	/// <summary>
	/// When set, DestroySegments works from the tail to the head instead of from the head to the
	/// tail.
	/// </summary>
	public bool destroyReverse = false;

	void Start() 
	{
		m_SnakeController = (SnakeController)FindObjectOfType(typeof(SnakeController));
		m_CameraFollowBehaviour = (CameraFollowBehaivour)FindObjectOfType(typeof(CameraFollowBehaivour));
		
		// These are appended to whatever the Inspector already put in the list. The chicken is
		// included, so CreateFirstZombie's random fallback can also pick it.
		dronePrefabs.Add(ZOMBIE_DRONE_1);
		dronePrefabs.Add(ZOMBIE_DRONE_2);
		dronePrefabs.Add(ZOMBIE_DRONE_3);
		dronePrefabs.Add(ZOMBIE_DRONE_4);

		dronePrefabs.Add(ZOMBIE_CHICKEN_1);

		civilianToZombieDictionary.Add("civi_1", ZOMBIE_DRONE_3);
		civilianToZombieDictionary.Add("civi_2", ZOMBIE_DRONE_4);
		civilianToZombieDictionary.Add("civi_3", ZOMBIE_DRONE_1);
		civilianToZombieDictionary.Add("civi_4", ZOMBIE_DRONE_2);
		civilianToZombieDictionary.Add("civi_5", ZOMBIE_DRONE_3);
		civilianToZombieDictionary.Add("civi_6", ZOMBIE_DRONE_1);
		civilianToZombieDictionary.Add("civi_7", ZOMBIE_DRONE_2);
		civilianToZombieDictionary.Add("civi_8", ZOMBIE_DRONE_1);
		civilianToZombieDictionary.Add("civi_9", ZOMBIE_DRONE_4);
		civilianToZombieDictionary.Add("civi_10", ZOMBIE_DRONE_2);
		
	    civilianToZombieDictionary.Add("chicken_normal", ZOMBIE_CHICKEN_1);
	    civilianToZombieDictionary.Add("prefabs/chicken_normal", ZOMBIE_CHICKEN_1);
	
		
		//pre-instance drones
		List<GameObject> instancedDrones = new List<GameObject>();
		// All instances are held until both loops finish, so the pool must create distinct
		// objects. With five prefab paths that is 4 x 5 = 20 instances.
		for(int i = 0; i < 4; i++)
		{
			for(int j = 0; j < dronePrefabs.Count; j++)
			{
				GameObject zombie = PrefabPoolBehaivour.instance.instancePrefab(dronePrefabs[j]);
				//reduce load spike when this is called at a moment that could cause a hitch
				//so instead a fraction is loaded here at the start of each level
				instancedDrones.Add(zombie);
			}
		}

		//release when all finished
		for(int i = 0; i < instancedDrones.Count; i ++) {
			instancedDrones[i].SendMessage("poolReleaseObject");
		}

		
	}

	/// <summary>
	/// Loads the prefab directly rather than through the pool and returns its CivilianNPC
	/// component. The add-then-RemoveAt(0) below makes the new object the head only when both lists
	/// start empty. Its trigger gets no tag, unlike the one made in CreateFirstZombie.
	/// </summary>
	public CivilianNPC CreateIntroCivilian(string prefabName, Vector3 pos) 
	{
		GameObject zombie = (GameObject)Instantiate(Resources.Load(prefabName));
		zombie.name = "TutCivZombieDrone5";
		zombie.transform.position = pos;
		ZombieDroneBehaviour zBehaviour = zombie.GetComponent<ZombieDroneBehaviour>();
		zBehaviour.isIntroZombie = true;
		zBehaviour.godmode = true;
		segments.Add(zombie.transform);
		zombieGOs.Add(zombie.GetComponent<ZombieDroneBehaviour>());
		breadcrumbs = new List<Vector3>();
		head = zombieGOs[0].transform;
		zombieGOs.RemoveAt(0);
		segments.RemoveAt(0);
		m_SnakeController.currentHead = head.GetComponent<ZombieDroneBehaviour>();
		m_CameraFollowBehaviour.targetObject = head.gameObject;
		head.gameObject.rigidbody.isKinematic = false;	
		GameObject temp = new GameObject();
		temp.name = "zomtrigger";
		temp.transform.position = head.position;
		temp.AddComponent<SphereCollider>();
		(temp.collider as SphereCollider).radius = .4f;
		(temp.collider as SphereCollider).isTrigger = true;
		temp.transform.parent = head;
		temp.transform.localPosition = Vector3.zero;			
		// Seeds the path with the head's position followed by each segment's, giving one more
		// entry than segments has.
		breadcrumbs.Add(head.position);
		for(int l = 0; l < segments.Count; l++)
			breadcrumbs.Add(segments[l].position);

		return zombie.GetComponent<CivilianNPC>();
	}
	
	/// <summary>
	/// Does nothing without a current head. Otherwise it drops the queued SnakeController work and
	/// the path, then releases the head and every ZombieDroneBehaviour found in the scene back to
	/// the pool.
	/// </summary>
	public void ResetFirstZombie()
	{
		if (!m_SnakeController.currentHead)
			return;
		
		SnakeController.instance.civDeathEventQueue.Clear();
		SnakeController.instance.enableColliderQueue.Clear();
		breadcrumbs.Clear();
		PrefabPoolBehaivour.instance.releaseObject(m_SnakeController.currentHead.gameObject);
		m_SnakeController.currentHead = null;
		
		//collect all zombies and release back into pool
		foreach(ZombieDroneBehaviour zombDrone in FindObjectsOfType(typeof(ZombieDroneBehaviour))) {
			PrefabPoolBehaivour.instance.releaseObject(zombDrone.gameObject);
		}	

		//legacy lets make sure they are out!
		zombieGOs.Clear();
		segments.Clear();
		
		m_SnakeController.currentHead = null;
	}
	
	/// <summary>
	/// Loads the head and body skin SWFs ahead of CreateFirstZombie, using the default items when
	/// the player owns none. Nothing is loaded when usePlayerSkin is false.
	/// </summary>
	public void PreloadFirstZombie(string civiName, Vector3 pos, string customPrefab, bool usePlayerSkin = true)
	{
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		StoreItemEntryVO bodySkin = playerProgress.getSkinItem(PlayerProgressVO.PART_BODY);
		StoreItemEntryVO headSkin = playerProgress.getSkinItem(PlayerProgressVO.PART_HEAD);
		
		if (usePlayerSkin)
		{
			if (bodySkin == null)
			{
				bodySkin = StoreService.instance.getItem(GameConstants.PLAYERDEFAULT_BODY_ITEM);
			}
			
			if (headSkin == null)
			{
				headSkin = StoreService.instance.getItem(GameConstants.PLAYERDEFAULT_HEAD_ITEM);
			}
			
			SwfURI swfUri;
			if (!string.IsNullOrEmpty(headSkin.swfUriProp))
			{
				swfUri = new SwfURI(headSkin.swfUriProp);
				MovieClipPlayer.preloadSWF(swfUri.swf, true);
			}
			
			if (!string.IsNullOrEmpty(bodySkin.swfUriProp))
			{
				swfUri = new SwfURI(bodySkin.swfUriProp);
				MovieClipPlayer.preloadSWF(swfUri.swf, true);
			}
		}
	}
	
	public void CreateFirstZombie(string civiName, Vector3 pos, string customPrefab, bool usePlayerSkin = true) 	{
		// Refuses to make a second head while followers exist, logging the call instead.
		if(zombieGOs.Count>0) 		{
			Debug.LogError("CreateFirstZombie called zombieGOs.Count > 0"); //not fatal but make note
			return;
		}
		
		string prefabName = customPrefab;
		GameObject zombie;
		
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		StoreItemEntryVO bodySkin = playerProgress.getSkinItem(PlayerProgressVO.PART_BODY);
		StoreItemEntryVO headSkin = playerProgress.getSkinItem(PlayerProgressVO.PART_HEAD);
		
		// With the player skin, the template prefab is used. Otherwise civiName selects a prefab
		// from the map, and an unknown name falls back to the first key the dictionary enumerates.
		if (usePlayerSkin)		
		{
			prefabName = GameConstants.ZOMBIE_TEMPLATE_PREFAB;
			
			if (bodySkin == null)
			{
				bodySkin = StoreService.instance.getItem(GameConstants.PLAYERDEFAULT_BODY_ITEM);
			}
			
			if (headSkin == null)
			{
				headSkin = StoreService.instance.getItem(GameConstants.PLAYERDEFAULT_HEAD_ITEM);
			}			
		}
		else
		{
			if (!civilianToZombieDictionary.ContainsKey(civiName))
			{
				Debug.LogWarning("CreateFirstZombie called with invalid GoName '"+ civiName +"', using default");
				civiName = civilianToZombieDictionary.Keys.First();//first civi
			}
			prefabName = civilianToZombieDictionary[civiName];				
		}

        if (prefabName == null || string.IsNullOrEmpty(prefabName))
        {
            Debug.LogError("CreateFirstZombie() spawned with null prefabName");
            // The int overload of Random.Range excludes its upper bound, so any index in
            // dronePrefabs can be picked.
            prefabName = dronePrefabs[UnityEngine.Random.Range(0, dronePrefabs.Count)];
        }
		
		zombie = PrefabPoolBehaivour.instance.instancePrefab(prefabName);
		zombie.transform.position = pos;
		zombie.transform.rotation = this.transform.rotation;
		zombie.name = "zombie_head";
		
		var zombieBehaviour = zombie.GetComponent<ZombieDroneBehaviour>();
		zombieBehaviour.isIntroZombie = true;
		
		//set up skins
		if (usePlayerSkin && bodySkin != null && headSkin != null)
		{
			zombieBehaviour.CreateRandomSkinnedZombie(bodySkin.swfUriProp, headSkin.swfUriProp);
		}
		
		segments.Add(zombie.transform);
		zombieGOs.Add(zombie.GetComponent<ZombieDroneBehaviour>());
		
		breadcrumbs = new List<Vector3>();
		
		// The newly added zombie is immediately taken back out of both lists and becomes the head.
		// That only works because the guard above ensured the lists were empty.
		head = zombieGOs[0].transform;
		zombieGOs.RemoveAt(0);
		segments.RemoveAt(0);
		
		m_SnakeController.currentHead = head.GetComponent<ZombieDroneBehaviour>();
		m_CameraFollowBehaviour.targetObject = head.gameObject;

		head.gameObject.rigidbody.isKinematic = false;

        // object for (magnet) zombie to eat civilians
		// note this is reusable so only spawn if necessary
        if(!head.transform.FindChild("zomtrigger")) 
        {
            GameObject temp = new GameObject();
            temp.name = "zomtrigger";
			temp.tag = "zomtrigger";
            temp.transform.position = head.position;
            temp.AddComponent<SphereCollider>();
            ((SphereCollider)temp.collider).radius = 0.4f;
            ((SphereCollider)temp.collider).isTrigger = true;
            temp.transform.parent = head;
            temp.transform.localPosition = Vector3.zero;
        }
        breadcrumbs.Add(head.position);
		for(int l = 0; l < segments.Count; l++)
			breadcrumbs.Add(segments[l].position);
	}
	
	//on player collected civilian
	public void AddNewZombie(string civilianName, string GoName) 
	{
		var prefabName = GoName;

        if (!civilianToZombieDictionary.ContainsKey(prefabName)) {
			prefabName = civilianToZombieDictionary.Keys.First();//first civi			
		}
		
		GameObject zombie = PrefabPoolBehaivour.instance.instancePrefab(civilianToZombieDictionary[prefabName]);
		
		if (segments.Count < 1) {
			zombie.transform.position = head.position;
			zombie.transform.rotation = head.rotation;
		} else {
			zombie.transform.position = segments[segments.Count-1].position;
			zombie.transform.rotation = this.transform.rotation;
		}
		zombie.collider.enabled = false;
		SnakeController.instance.queueEnableZombieColliderQueue(zombie);
		zombie.gameObject.name = "zombie_"+segments.Count;
		segments.Add(zombie.transform);
		zombieGOs.Add(zombie.GetComponent<ZombieDroneBehaviour>());
		// This appends the position of every segment, not just the new one. For example, going
		// from two to three segments adds three breadcrumbs.
		for(int l = 0; l < segments.Count; l++)
			breadcrumbs.Add(segments[l].position);
		//track stats
		LevelStatsVO stats = HUD.instance.m_LevelStats;
		// maxLength is raised from lengthAtEnd before civiliansCollected is incremented.
		if(stats.lengthAtEnd > stats.maxLength) {
			stats.maxLength = stats.lengthAtEnd;
		}
		stats.civiliansCollected ++;
		
	}
	
	public void OnPickupCivilian(string npcName, string goName) 
	{
        // The test is strictly greater, so one drone past the limit still spawns. With maxZombies
        // 10, a pickup at Count 10 makes 11, and later pickups only increment additionalZombies.
        if (zombieGOs.Count > GameConfigVO.instance.maxZombies)
        {
            //stop spawning any more zombies past the limit
            GameDirector.instance.additionalZombies++;
        }
        else
        {
            AddNewZombie(npcName, goName);
        }
	}
	
	/// <summary>
	/// Runs only while the current head still exists and a follower is available. The first
	/// follower becomes head, is revealed, made non-kinematic and given a fresh trigger. No
	/// FindChild check is done here.
	/// </summary>
	public void ResetHead() 
	{
		if (!head) {
			return;
		}
		
		if (zombieGOs.Count == 0) {
			return;
		}
		
		//put the first one in the snake and put an object on it to eat the civilians
		head = zombieGOs[0].transform;
		head.SendMessage("RevealZombie", SendMessageOptions.DontRequireReceiver);
		head.gameObject.rigidbody.isKinematic = false;
        GameObject temp = new GameObject();
        temp.name = "zomtrigger";
		temp.tag = "zomtrigger";
        temp.transform.position = head.position;
        temp.AddComponent<SphereCollider>();
        ((SphereCollider)temp.collider).radius = .4f;
        ((SphereCollider)temp.collider).isTrigger = true;
        temp.transform.parent = head;
        temp.transform.localPosition = Vector3.zero;
        
		zombieGOs.RemoveAt(0);
		if(segments.Count>0)
			segments.RemoveAt(0);
		// Drops the oldest head point from the front and appends the new head's position at the
		// end, so the breadcrumb count is unchanged.
		breadcrumbs.RemoveAt(0);
		m_SnakeController.currentHead = head.GetComponent<ZombieDroneBehaviour>();
		m_CameraFollowBehaviour.targetObject = head.gameObject;
		breadcrumbs.Add(head.position);
	}
	
	void Update() 
	{
		// Exits early only when there are no segments and the snake is also paused.
		if (segments.Count < 1 && pauseSnake) {
			return;
		}
		
		if (!head) {
			return;
		}
		
		// Example: with spacing 1 and the head 1.3 from breadcrumbs[0], the last crumb is dropped,
		// the head's position is inserted at the front and the displacement becomes 0.3. Each
		// segment is then placed 30% of the way from breadcrumbs[i+1] toward breadcrumbs[i].
		headDisplacement = (head.position-breadcrumbs[0]).magnitude;
		if(headDisplacement >= segmentSpacing) {
			breadcrumbs.RemoveAt(breadcrumbs.Count-1);
			breadcrumbs.Insert(0, head.position);
			//reset the accumulator keeping the remainder
			headDisplacement %= segmentSpacing;
	    }
		 
		Vector3 newSegPos;
	    // When the displacement is exactly zero, segments keep their positions this frame.
	    if(headDisplacement != 0f) {
	    	for(int i = 0; i < segments.Count; i++) {
				if(!segments[i]) continue;//detach the dead
		        // Needs at least segments.Count + 1 breadcrumbs, or the index i+1 goes out of
		        // range.
		        newSegPos = Vector3.Lerp(breadcrumbs[i+1], breadcrumbs[i], headDisplacement/segmentSpacing);
				segments[i].position = newSegPos;
				
                delta = breadcrumbs[i]-segments[i].position;
		    	// The -180 + 180 cancels out, so this is the Atan2 heading in degrees in the x-z
		    	// plane, within (-180, 180].
		    	zombieAngle = ((Mathf.Atan2(delta.z, delta.x) * 180) / (float)Math.PI) - 180 + 180;
		    	
				ZombieDroneBehaviour b = zombieGOs[i];
				b.SetAnimAngle(zombieAngle);
			}
		} 
		
		// play zombie groan sound
		if(enableZombieGroanSfx && Time.timeSinceLevelLoad - g_LastGroanSfx > UnityEngine.Random.Range(4, 7))
		{
			if (hasChicken)
				GameSoundManager.instance.playSfxRandom(SfxConstants.SFX_ZOMBIE_GROAN_HUMANS_AND_CHICKENS_ALL, 1f);
			else
				GameSoundManager.instance.playSfxRandom(SfxConstants.SFX_ZOMBIE_GROAN_HUMANS_ALL, 1f);
			
			g_LastGroanSfx = Time.timeSinceLevelLoad;
		}
	}
	 
	 /// <summary>
	 /// Coroutine that puts the head at index 0 of zombieGOs, where it stays afterwards, and sends
	 /// OnDestroyDrone to each live entry. It waits 0.1 s per entry, including destroyed ones, so a
	 /// head plus ten drones takes about 1.1 s.
	 /// </summary>
	 public IEnumerator DestroySegments()
	{
		bool enableDeathFollowZombies = false;
		if (enableDeathFollowZombies)
       		CameraFollowBehaivour.instance.useCustomTargetPositionOnly = true;
		
		int counter = 0;
		
		zombieGOs.Insert(0, head.GetComponent<ZombieDroneBehaviour>());

        if (destroyReverse)
        {
            counter = zombieGOs.Count - 1;
            while (counter >= 0)
            {
                if (zombieGOs[counter])
                {
                    if (enableDeathFollowZombies)
						CameraFollowBehaivour.instance.customTargetPosition = zombieGOs[counter].transform.position;
                    zombieGOs[counter].SendMessage("OnDestroyDrone");
                }
                counter--;
                yield return new WaitForSeconds(.1f);
            }
        }
        else
        {
            while (counter < zombieGOs.Count)
            {
                if (zombieGOs[counter])
                {
                    if (enableDeathFollowZombies)
						CameraFollowBehaivour.instance.customTargetPosition = zombieGOs[counter].transform.position;
                    zombieGOs[counter].SendMessage("OnDestroyDrone");

                }
                counter++;
                yield return new WaitForSeconds(.1f);
            }
        }
    }

}
