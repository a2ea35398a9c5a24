/*
 * Signals a change in player coins, carrying no data beyond its event type.
 */
using UnityEngine;
using pumpkin.events;

//--------------------------------------
public class PlayerCoinsChangeEvent : CEvent{
	public static string PLAYER_COINS_CHANGE_EVENT = "PLAYER_COINS_CHANGE_EVENT";
	
	public PlayerCoinsChangeEvent (  ) : base( PLAYER_COINS_CHANGE_EVENT ){}
}
