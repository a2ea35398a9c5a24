using UnityEngine;
using System.Collections.Generic;
using pumpkin.events;

/// <summary>
/// Scene director that keeps lists of the zombies, civilians, placed objects and pickups currently
/// in the level.
/// </summary>
public class GameDirector : MonoBehaviour {
	
	private static GameDirector _instance;
	
	protected GameObject m_Camera;
	
	//List of instantiated game objects in the scene which are destoryed on restart.
	public List<ZombieDroneBehaviour> zombies = new List<ZombieDroneBehaviour>();
	public List<CivilianNPC> civilians = new List<CivilianNPC>();
	public List<GameObject> placedObjects = new List<GameObject>();
	public List<PickupBehaviour> pickups = new List<PickupBehaviour>(); //array of existing pickups -- used for spawn calculations
	
	protected IGPlayerConfirmFollow m_PlusConfirm;
	
	protected GameObject levelInstanceObjects;
	public bool m_PlayerInputEnabled = false;

    protected CameraFollowBehaivour camFollow;

	protected GameObject g_levelInstanceObjects; //container for all the level instantaited objects
	
	public static GameDirector instance 
	{
		get
		{
			if( _instance == null )
			{
				// The instance is found lazily and cached; it stays null if the scene has no
				// GameDirector.
				_instance = (GameDirector)FindObjectOfType( typeof(GameDirector));
			}
			return _instance;
		}
	}
	
	//-----------------------------------------
	// GRID MANAGEMENT
	//-----------------------------------------
	public GridTile[][] levelGrid; 
	
	//Generated on each restart
	public LevelDataBehaviour levelData;
	
	/// <summary>
	/// Stores a reference to the array, so later edits to it show up here too.
	/// </summary>
	public void RegisterLevel( GridTile[][] arr ){ levelGrid = arr; }
	
	public bool exitOpen = false;
	
	public int additionalZombies; // for level calculation
	
	//-----------------------------------------
	// AWAKE/START/UPDATE
	//-----------------------------------------
	public void Awake()
	{
		additionalZombies = 0;
	}
	
	//All asset bundles are downloaded - OK to start the level
    //Called by external asset loading system
    public void OnAllAssetBundlesDownloaded()
    {
		// A disabled director, such as a paused one, ignores this call.
		if( !enabled ) return;
    }

	void Start()
	{
		// Get the first object of type director control we can find in the level - should only ever be one.
		levelData = (LevelDataBehaviour)FindObjectOfType( typeof(LevelDataBehaviour) );
		
		//Confirm Text to show player confirming points
		GameObject confirmPlus = GameObject.Find( "IGConfirmPlus" );
		if( confirmPlus ) m_PlusConfirm = confirmPlus.GetComponent<IGPlayerConfirmFollow>();
	}
	
	public static int stepId = 0;
	/// <summary>
	/// Counts physics steps, so it advances at the fixed timestep and not once per frame.
	/// </summary>
	void FixedUpdate()
	{
		stepId++; //keep track of our update cycle startd at zero
	}
	
	//--------------------------------------
	//Game control functions (called from HUD Pause/Resume button
	public void OnPauseGame()
	{
		//Stop listening for updates
		this.enabled = false;
	}

	public void OnResumeGame()
	{
		//Continue to listen for updates
		this.enabled = true;
	}
	
	public void RegisterZombie( ZombieDroneBehaviour obj )
	{
		// Registering twice is logged and ignored, which keeps the count from being inflated.
		if( zombies.Contains( obj ) ){
			Debug.Log( "Zombie already registered: "+obj );
			return;
		}
		zombies.Add( obj );
	}
	
	public void UnRegisterZombie( ZombieDroneBehaviour obj )
	{
		int id = zombies.IndexOf( obj );
		if( id!=-1 )
		{
			zombies.RemoveAt( id );
		}
	}
	
	/// <summary>
	/// Duplicates are ignored silently, unlike zombies.
	/// </summary>
	public void RegisterCivilian( CivilianNPC obj ){		
		
		int id = civilians.IndexOf( obj );
		if( id != -1 ){	
			return;
		}
		
		civilians.Add( obj );
	}
	
	public void UnRegisterCivilian( CivilianNPC obj ){
	
		int id = civilians.IndexOf( obj );
		if( id!=-1 )
		{
			civilians.RemoveAt( id ); 
		}
	}
	
	//placedObject is a replacement for hotspots, objects that don't generally move. new idea.
	public void RegisterPlacedObject( GameObject obj ){	
		// Not checked for duplicates, so the same object can be added more than once.
		placedObjects.Add( obj );
	}
	
	public void UnRegisterPlacedObject( GameObject obj ){
	
		int id = placedObjects.IndexOf( obj );
		if( id!=-1 ){			
			placedObjects.RemoveAt( id ); 
			Debug.LogWarning( "GameDirector -- UnRegisterPlacedObject "+obj );
		}
	}

	//-------------------------------------------------
	// Reset Level - removes level instance objects and kills zombies
	//-------------------------------------------------
	public void resetLevel()
	{
		// Children are copied to a list first because Destroy is deferred and the child order must
		// stay stable while it is read.
		g_levelInstanceObjects = GameObject.Find("LevelInstanceObjects");
		if( g_levelInstanceObjects )
		{
			//Destroy all of our level instance objects.
			List<GameObject> list = new List<GameObject>();
			for( int i=0; i<g_levelInstanceObjects.transform.childCount; i++ )
				list.Add( g_levelInstanceObjects.transform.GetChild(i).gameObject );
				
			for( int i=0; i<list.Count; i++ )
				GameObject.Destroy( list[i] );
		}
		
		//just kill all zombies
		ZombieDroneBehaviour[] zmbs = (ZombieDroneBehaviour[]) FindObjectsOfType( typeof( ZombieDroneBehaviour ) );
		foreach( ZombieDroneBehaviour zmb in zmbs ){
			zmb.kill();
		}
	}
	
	public void showConfirmPlus( int amt )
	{
		// Calls within 0.1 s of the last shown one are dropped so the popup does not flood.
		if( Time.time - m_lastConfirmPlusTime < 0.1 ) return;
		
		if( m_PlusConfirm )
		{
			m_PlusConfirm.ShowFixedScale( amt, 0.45f );
		}
		
		m_lastConfirmPlusTime = Time.time;
	}
	
	private float m_lastConfirmPlusTime = 0.0f;
	
	public int adjustedZombieCount {
		get {
			// Registered zombies plus the extra count used in level calculations.
			return zombies.Count + additionalZombies;
		}
	}
}
