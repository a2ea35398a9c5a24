/*
 * Perk that sets the snake's smash-through-destructables flag and a perk skin while active, and
 * clears both on expiry.
 */
using UnityEngine;

public class SmashDestructablesPerk : PerkBehaviour
{
		public override void OnActivate ()
		{
				HUD.instance.addGenericConfirmText ("ID_PERK_ZFU_ACITVATE", Color.green, 1, HUD.ConfirmPriority.Normal);
				SnakeController.instance.perkShashThroughDestrucables = true;
				setSkinFromStoreItem ();
		}

		public override void OnPerkExpire ()
		{
				resoreSkin ();
				SnakeController.instance.perkShashThroughDestrucables = false;
		}
}
