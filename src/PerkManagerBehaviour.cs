/*
 * Keeps the static instance and the list of perks. instancePerk looks up the store item for a
 * purchase state, adds that item's component type to this object, fills in its fields, runs
 * OnInitialise and adds it to the list.
 */
using UnityEngine;
using System.Collections.Generic;

/** Perk manager **/
public class PerkManagerBehaviour : MonoBehaviour
{
		public PerkBehaviour activePerk;
		public List<PerkBehaviour> perks;

		public static PerkManagerBehaviour instance;

		public void Awake ()
		{
				instance = this;
		}

		public PerkBehaviour instancePerk (StoreItemPurchasStateVO itemState, PerkSlotIcon hudIcon)
		{
				StoreItemEntryVO storeItem = StoreService.instance.getItem (itemState.itemId);
				if (storeItem == null) {
						return null;
				}

				// The component type comes from the store item data, so the configuration decides
				// which kind of perk is created.
				PerkBehaviour perk = (PerkBehaviour)gameObject.AddComponent (storeItem.monoBehaviour);
				if (!perk) {
						return null;
				}
		
				perk.perkManager = this;
				perk.storeItem = storeItem;
				perk.itemState = itemState;
				perk.hudIcon = hudIcon;
		
				perk.OnInitialise ();
		
				perks.Add (perk);

				return perk;
		}	
	
		public T GetPerk<T> () where T : PerkBehaviour
		{
				return GetComponent<T> ();
        }
}
