/*
 * Perk that sets preventDeath while active, shows an activation message and swaps the head skin,
 * then restores the skin and clears preventDeath on expiry.
 */
using UnityEngine;

public class BombProofPerk : PerkBehaviour
{
		public override void OnActivate ()
		{
				preventDeath = true;
                Debug.Log("Add BombProofPerk " + storeItem.useDuration);
				HUD.instance.addGenericConfirmText ("ID_PERK_BOMB_ACTIVATE", Color.green, 1, HUD.ConfirmPriority.Normal);
				setSkinFromStoreItem ();
		}

		/// <summary>
		/// The empty override means a use-and-expire request never spends a unit of this perk.
		/// </summary>
		public override void useAndexpire ()
		{
				//player can't intercept this perk
		}

		public override void OnPerkExpire ()
		{
				resoreSkin ();
				preventDeath = false;
				Debug.Log ("Remove BombProofPerk");
		}

		public override void OnPerkAutoConsumed ()
		{
		}
        
}
