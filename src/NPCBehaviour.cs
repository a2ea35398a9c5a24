/*
 * Holds three talk-state flags for an NPC and adds no behaviour.
 */
using UnityEngine;

public class NPCBehaviour : PausableMonoBehaviour 
{
	public bool npcTalkTriggerEnabled = false;

	public bool isUserWaitingToInteract = false;

	public bool isInConversation = false;

}
