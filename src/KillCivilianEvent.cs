using UnityEngine;
using pumpkin.events;

/// <summary>
/// Event raised when a civilian is killed; it carries the data used for pickup drops.
/// </summary>
public class KillCivilianEvent : CEvent{
	public static string KILL_CIVILIAN_EVENT = "KILL_CIVILIAN_EVENT";
	
	//---------------------------------------
	//Event parameters
	public string goName; //Name/Guid for this gameobject to be sent back in the destroy event
	public string npcName; //The npc name 
	public Vector3 pos;
	public int intTargetFrameID;
	
	//PickupSpawnFilter name to use
	public string destoryPickupFilterName = null;
	
	/// <summary>
	/// Default 25 means about one drop in four kills; the drop count ranges from 1 to 3.
	/// </summary>
	public int destroyPickupChance = 25; //Chance in 100
	public int destroyPickupRandMin = 1; 
	public int destroyPickupRandMax = 3;
	
	//Pickup spawning
	public int m_CurrPanicPickupCount;
	public string pickupFilterName = null;
	
	public KillCivilianEvent () : base( KILL_CIVILIAN_EVENT ){}
}
