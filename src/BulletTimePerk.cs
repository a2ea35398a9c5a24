/*
 * Perk that shows a message on activation and passes the store item's use duration to the snake's
 * bullet-time collision setting.
 */
using UnityEngine;

public class BulletTimePerk : PerkBehaviour
{
		public override void OnActivate ()
		{
				HUD.instance.addGenericConfirmText ("ID_PERK_BULLETTIME_ACTIVATE", Color.green, 1, HUD.ConfirmPriority.Normal);
				SnakeController.instance.SetSelectCollideBulletTime (storeItem.useDuration);
		}

		public override void OnPerkExpire ()
		{
		}
}
