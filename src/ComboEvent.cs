/*
 * Carries a combo count through the pumpkin event system, tagged with COMBO_EVENT.
 */
using UnityEngine;
using pumpkin.events;

//--------------------------------------
//basic comb increment event
public class ComboEvent : CEvent{
	public static string COMBO_EVENT = "COMBO_EVENT";
	public int comboCount;
	
	public ComboEvent () : base( COMBO_EVENT ){}
}
