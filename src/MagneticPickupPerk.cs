/*
 * Perk that adds a pickup magnet to the zombie head on activation and destroys that component on
 * expiry.
 */
using UnityEngine;

public class MagneticPickupPerk : PerkBehaviour
{
		public MagneticPickupBehaviour m_MagneticPickup;
        public override void OnActivate ()
		{
				m_MagneticPickup = ZombieFollow.instance.head.gameObject.AddComponent<MagneticPickupBehaviour>();
		}
	
		public override void OnPerkExpire ()
		{
				Destroy (m_MagneticPickup);
		}
}
