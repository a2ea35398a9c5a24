/*
 * Perk that cannot be activated: on initialisation it sets preventDeath and adds its owned count
 * to the snake's zombie lives.
 */
using UnityEngine;

public class ExtraZombiePerk : PerkBehaviour
{
		public bool lifeUsed;

		public override bool activate ()
		{
				//you can't actually use this
				return false;
		}
		
		public override void OnInitialise ()
		{
				preventDeath = true;
				SnakeController.instance.zombieLives += itemState.count;
		}
		
		public override void OnPerkAutoConsumed ()
		{
				HUD.instance.addGenericConfirmText ("ID_PERK_EXTRALIFE_CONSUME", Color.green, 1, HUD.ConfirmPriority.Normal);
		}
}
