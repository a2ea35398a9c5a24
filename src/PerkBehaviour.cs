/*
 * Base component for perks. PerkManagerBehaviour fills storeItem, itemState and hudIcon; activate
 * then spends one unit, highlights the HUD icon and calls OnActivate. For timed perks, Update
 * advances time and calls expire once useDuration is reached. expire calls OnPerkExpire, then
 * either removes the perk when no units are left or resets it so it can be used again.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.analytics;
using Tweener = pumpkin.tweener.Tweener;

public class PerkBehaviour : MonoBehaviour
{
		public PerkManagerBehaviour perkManager;
		public StoreItemEntryVO storeItem;
		public StoreItemPurchasStateVO itemState;
		public PerkSlotIcon hudIcon;
		public float time;
		public bool activated;
		public bool expired;
		public bool preventDeath;
	
		void Start ()
		{
				expired = false;
		}

		/// <summary>
		/// Fails when the perk is already expired or active; with no units left it expires instead,
		/// which removes the perk.
		/// </summary>
		public virtual bool activate ()
		{
				if (expired) {
						return false;
				}
		
				if (activated) {
						return false;
				}
		
				if (itemState.count <= 0) {
						expire ();
						return false;
				}

				// One unit is spent per activation: a count of 2 becomes 1, and the icon shows 1.
				itemState.count--;
				hudIcon.itemIcon.count = itemState.count;

				PerkManagerBehaviour.instance.activePerk = this;

				if (SnakeController.instance) {
						UsePerkEvent e = new UsePerkEvent ();
						e.perk = this;
						SnakeController.instance.eventDispatcher.dispatchEvent (e);
				}
				hudIcon.itemIcon.hilite = true;
				activated = true;

				OnActivate ();
				Analytics.track (GameConstants.TRACK_PERK_USE, CoreApplication.Hash ("itemId", storeItem.name));
				return true;
		}

		void Update ()
		{
				if (!activated) {
						return;
				}

				// A useDuration of zero or less means the perk never times out here.
				if (storeItem.useDuration <= 0) {
						return;
				}

				time += Time.deltaTime;
				// The bar runs from full to empty: with useDuration 10 and time 2.5 it is set to
				// 0.75.
				hudIcon.setBar (1 - time / storeItem.useDuration);
				OnUpdate ();
				if (time >=  storeItem.useDuration) {
						expire ();
				}
		}

		/// <summary>
		/// Spends a unit without activating and expires only when the last unit is gone.
		/// </summary>
		public virtual void useAndexpire ()
		{
				if (expired) {
						return;
				}
		
				if (itemState.count <= 0) {
						return;
				}

				Analytics.track (GameConstants.TRACK_PERK_USE_AND_EXPIRE, CoreApplication.Hash ("itemId", storeItem.name, "c", itemState.count));

				itemState.count--;
				hudIcon.itemIcon.count = itemState.count;

				if (itemState.count <= 0) {
						expire ();
				}
		}

		public virtual void expire ()
		{
				if (expired) {
						return;
				}
		
				expired = true;
				activated = false;
		
				OnPerkExpire ();

				ButtonUtils.bounceAnim (hudIcon.itemIcon, -1);
				hudIcon.itemIcon.hilite = false;
		
				// With no units left, the loadout slot is cleared and the component is destroyed;
				// otherwise expired is cleared again so the perk can be activated later.
				if (itemState.count <= 0) {
						hudIcon.removeWithTween ();
						GameConfigComponent.instance.playerProgress.setLoadoutSlot (hudIcon.slotId, null);
						Destroy (this);
						PerkManagerBehaviour.instance.perks.Remove (this);
				} else {
						//reset for usage
						expired = false;
						hudIcon.itemIcon.count = itemState.count;
						time = 0;
						hudIcon.setBar (0);
				}
		}

		public virtual void OnInitialise ()
		{
		}

		public virtual void OnPerkAutoConsumed ()
		{
		}

		public virtual void OnActivate ()
		{
		}

		public virtual void OnUpdate ()
		{
		}

		public virtual void OnPerkExpire ()
		{
		}

		public virtual void OnPerkRemoved ()
		{
		}

		int skinRestoreId;
		ZombieDroneBehaviour droneSkin;

		public void setSkinFromStoreItem ()
		{
				// Both skin names are required; if either is missing nothing changes, and
				// resoreSkin later has nothing to undo.
				if (string.IsNullOrEmpty (storeItem.activeSkinBody) || string.IsNullOrEmpty (storeItem.activeSkinHead)) {
						return;
				}
				droneSkin = SnakeController.instance.currentHead.GetComponent<ZombieDroneBehaviour> ();
				skinRestoreId = droneSkin.setPerkSkin (storeItem.activeSkinBody, storeItem.activeSkinHead);
		}

		public void resoreSkin ()
		{
				// Both fields are reset after restoring, so a second call does nothing.
				if (droneSkin && skinRestoreId > 0) {
						droneSkin.restorePerkSkin (skinRestoreId);
						skinRestoreId = 0;
						droneSkin = null;
				}
		}
}
