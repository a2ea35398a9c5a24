/*
 * Perk that raises the snake's move speed by half while active and restores the saved speed on
 * expiry.
 */
using UnityEngine;

public class FastZombiePerk : PerkBehaviour
{
		public float m_ResstoreSnakeSpeed;
	
		public override void OnActivate ()
		{
				// The speed is saved only on first use, so later activations reuse it: 4 becomes 6
				// each time, and expiry returns it to 4.
				if (m_ResstoreSnakeSpeed == 0) {
						m_ResstoreSnakeSpeed = SnakeController.instance.moveSpeed;
				}
				
				HUD.instance.addGenericConfirmText ("ID_PERK_FASTZOMBIE_ACTIVATE", Color.green, 1, HUD.ConfirmPriority.Normal);
				SnakeController.instance.moveSpeed = m_ResstoreSnakeSpeed * 1.5f;
		}

		public override void OnPerkExpire ()
		{
				SnakeController.instance.moveSpeed = m_ResstoreSnakeSpeed;
		}

}
