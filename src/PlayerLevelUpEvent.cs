/*
 * Signals a player level-up through the pumpkin event system, with no data beyond its type.
 */
using UnityEngine;
using pumpkin.events;

//-------------------------------------------------------
//player level up event
public class PlayerLevelUpEvent : CEvent{
	public static string PLAYER_LEVEL_UP_EVENT = "PLAYER_LEVEL_UP_EVENT";
	public PlayerLevelUpEvent() : base( PLAYER_LEVEL_UP_EVENT ){}
}
