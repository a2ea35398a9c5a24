/*
 * A perk slot clip holds a store-item icon and a progress bar drawn by clipping the bar's width.
 * Child lookups happen when the slot is added to the stage, so setInnerIcon and setBar need that
 * to have happened first.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;

public class PerkSlotIcon : MovieClip
{
	public StoreItemIcon itemIcon;
	private MovieClip progress;
	private Rect progressRect;
	public StoreItemEntryVO storeItem;
	public int slotId;
	public HorizontalItemContainer container;
	public PerkBehaviour perkInstance;
	public PerkSlotIcon() {
		stop();
		addEventListener(CEvent.ADDED_TO_STAGE, onAddedToStage);
	}

	void onAddedToStage(CEvent e) {
		progress = getChildByName<MovieClip>("progress");
		progressRect = progress.getBounds(null).rect;
		progress.clipRect = progressRect;

		itemIcon = getChildByName<StoreItemIcon>("itemIcon");
		itemIcon.hilite = false;
	}

	public void setInnerIcon(string uri) {
		itemIcon.setIcon(uri);
	}

	public void setBar(float f) {
		progress.visible = f > 0;
		Rect r = progressRect;
		// The fraction scales the clip width; 0.25 on a 200-wide bar shows 50.
		r.width = r.width * f;
		progress.clipRect = r;
	}

	public void removeWithTween() {
		// After a half-second fade, the slot leaves its parent and the owning container re-centres
		// the remaining slots, so container must be set.
		Tweener.addTween(this, Tweener.Hash("alpha", 0, "time", 0.5f)).OnComplete(() => {
			parent.removeChild(this);
			container.layoutCenter(1f);
		}
		);
	}
}
