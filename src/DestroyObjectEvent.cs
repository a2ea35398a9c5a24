using UnityEngine;
using pumpkin.events;

//-------------------------------------------------------
//destroy object event
public class DestroyObjectEvent : CEvent{
	/// <summary>
	/// Event type key sent when the player destroys an object.
	/// </summary>
	public static string DESTROY_OBJECT_EVENT = "DESTROY_OBJECT_EVENT";
	
	//passed in event data:
	public string destoryedObjectType = string.Empty;
	
	public DestroyObjectEvent() : base( DESTROY_OBJECT_EVENT ){}
}
