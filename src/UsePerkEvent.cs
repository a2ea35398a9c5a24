using UnityEngine;
using pumpkin.events;

//-------------------------------------------------------
//player use perk event (like spawn or other in-game effects)
public class UsePerkEvent : CEvent{
	/// <summary>
	/// Raised when a perk is used; perk holds the one used.
	/// </summary>
	public static string USE_PERK_EVENT = "USE_PERK_EVENT";
	
	public PerkBehaviour perk;
	
	public UsePerkEvent() : base( USE_PERK_EVENT ){}
}
