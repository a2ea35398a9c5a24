/*
 * Perk that applies its two multiplier fields (4 by default) to the snake's pickup amount and luck
 * while active, swaps the head skin, and puts both multipliers back on expiry.
 */
using UnityEngine;

public class PickupLuckPerk : PerkBehaviour
{
		public int pickupAmtMultiplier = 4;
		public int pickupLuckMultiplier = 4;

		public override void OnActivate ()
		{
				HUD.instance.addGenericConfirmText ("ID_PERK_LUCK_ACTIVATE", Color.green, 1, HUD.ConfirmPriority.Normal);
				SnakeController.instance.perkPickupAmtMultiplier = pickupAmtMultiplier;
				SnakeController.instance.perkPickupLuckMultiplier = pickupLuckMultiplier;
                setSkinFromStoreItem();   
		}

		public override void OnPerkExpire ()
		{			
			resoreSkin();
            // Expiry always writes 1, not whatever value the multipliers had before activation.
            SnakeController.instance.perkPickupAmtMultiplier = 1;
			SnakeController.instance.perkPickupLuckMultiplier = 1;
		}

		public override void OnPerkAutoConsumed ()
		{
		}
}
