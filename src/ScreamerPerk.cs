/*
 * Perk that, each frame while active, puts civilians within attackRange of the zombie head into
 * screamer panic. On expiry, every civilian returns to idle thinking, may move again and loses its
 * alert icon.
 */
using UnityEngine;
using System.Collections.Generic;



public class ScreamerPerk : PerkBehaviour
{
		public float attackRange = 3;
		private ZombieDroneBehaviour drone;

		public override void OnActivate ()
		{
				HUD.instance.addGenericConfirmText ("ID_PERK_SCREAMER_ACITVATE", Color.green, 1, HUD.ConfirmPriority.Normal);
				setSkinFromStoreItem ();
		}

		public override void OnUpdate ()
		{
				// Without a head there is no position to measure from, so the frame is skipped.
				if (!ZombieFollow.instance.head) {
						return;
				}
		
				Vector3 headPos = ZombieFollow.instance.head.transform.position;
				List<CivilianNPC> npcs = GameDirector.instance.civilians;
				int i = 0;
				while (i < npcs.Count) {
						CivilianNPC npc = npcs [i];
						Vector3 dirVect = headPos - npc.transform.position;
						float dist = dirVect.magnitude;
						// A civilian 2 units away panics when the range is 3; the state check
						// stops an already panicking civilian from being set again.
						if (dist < attackRange && npc.npcState != CivilianNPC.STATE_SCREAMER_PANIC) {
								npc.npcState = CivilianNPC.STATE_SCREAMER_PANIC;
						}
						i++;
				}
		}

		public override void OnPerkExpire ()
		{
				resoreSkin ();
				List<CivilianNPC> npcs = GameDirector.instance.civilians;
				int i = 0;
				while (i < npcs.Count) {
						CivilianNPC npc = npcs [i];
						npc.npcState = CivilianNPC.STATE_IDLE_THINK;
						npc.canMove = true;
						npc.RemoveAlertIcon ();
						i++;
				}
		}
}
