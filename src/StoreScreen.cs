using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.ui;
using pumpkin.swf;
using pumpkin.tweener;
using pumpkin.analytics;

/// <summary>
/// The store. A scrolling list holds a section per item class of StoreService (perks, coin packs
/// when in-app purchases are on, clothing), each a header row followed by a StoreItemRow per item,
/// with the player's coins shown above it. Rows build their art only when they scroll near the
/// view, and clothing icons load one a frame. One row is open at a time.
/// The screen is made once by CongaUIController and reopened; the back button hands the close to
/// onCloseEvent when a caller set one (the callbacks are then cleared), or closes the store itself.
/// </summary>
public class StoreScreen : CongaUIScreen
{
	public Action<CongaUIScreen> onCloseEvent;
	public Action<StoreItemEntryVO> onBuyEvent;
	public Action<StoreItemEntryVO> onEquipEvent;

	/// <summary>
	/// The loadout slot a bought or equipped perk is meant for; -1 lets the row pick a free slot.
	/// </summary>
	public int targetSlotId = -1;

	/// <summary>
	/// The slot the rows last picked themselves, so with every slot taken the next pick moves on
	/// to the one after it.
	/// </summary>
	public int bestSlotId = 0;

	/// <summary>
	/// Clothing rows waiting for their icon.
	/// </summary>
	public List<StoreItemRow> iconLoadQueue = new List<StoreItemRow>();

	public List<StoreItemRow> itemRows = new List<StoreItemRow>();

	// Heights used when the art cannot be measured.
	const float DEFAULT_HEADER_HEIGHT = 60f;
	const float DEFAULT_ROW_HEIGHT = 100f;
	// Seconds the rows take to slide when one opens or closes.
	const float ROW_LAYOUT_TIME = 0.25f;

	MovieClip back_btn;
	MovieClip clip;
	CurrencyMc currency;
	DragableWidgetContainer container;
	Widget contentWidget;
	float m_InnerY;
	List<float> m_RowTops = new List<float>();

	void Awake()
	{
		// The coin display in the store art is a CurrencyMc, in the screen and in every row.
		MovieClipPlayer.registerGlobalLinkage(typeof(CurrencyMc));
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
		MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);

		this.screen = new MovieClip(GameConstants.STORE_MC);
		// Hidden until onActive has set up the slide-in.
		this.screen.visible = false;
		MovieClipOverlayCameraBehaviour.instance.stage.addChild(this.screen);
		this.inner = this.screen.getChildByName<MovieClip>("inner");
		this.mcl = this.screen.movieClipLayout;
		this.m_InnerY = this.inner.y;

		this.back_btn = this.inner.getChildByName<MovieClip>("back_btn");
		ScreenUtils.createButtonWithLabel(this.back_btn, "X", onBack);

		this.currency = this.inner.getChildByName<CurrencyMc>("currency");

		// The "clip" symbol only marks the list area; its bounds in inner's space become the
		// container rect.
		this.clip = this.inner.getChildByName<MovieClip>("clip");
		this.clip.visible = false;

		this.container = new DragableWidgetContainer();
		this.container.scrollDir = DragableWidgetContainer.ScrollDir.Vertial;
		this.container.rect = this.clip.getBounds(this.inner).rect;
		this.inner.addChild(this.container);

		this.contentWidget = new Widget();
		this.container.content = this.contentWidget;
	}

	/// <summary>
	/// Builds the sections from the store items. Calling it again replaces the rows.
	/// </summary>
	public void addDefaultItems()
	{
		for (int i = 0; i < this.itemRows.Count; i++)
		{
			if (this.itemRows[i].parent != null)
			{
				this.itemRows[i].parent.removeChild(this.itemRows[i]);
			}
		}
		this.itemRows.Clear();
		this.iconLoadQueue.Clear();

		addSection(GameConstants.ITEMCLASS_PERKS, GameConstants.STORE_ITEM_HEADER_PERKS_MC);
		if (GameConfigVO.instance.enableInApps)
		{
			addSection(GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE, GameConstants.STORE_ITEM_HEADER_COINS_MC);
		}
		addSection(GameConstants.ITEMCLASS_CLOTHING, GameConstants.STORE_ITEM_HEADER_CLOTHING_MC);

		layoutRows(0);
		this.container.scrollOffset = 0;
	}

	/// <summary>
	/// A header and a row per item of itemClass, in the order of the store data. A class with no
	/// items gets no section.
	/// </summary>
	private void addSection(string itemClass, string headerMc)
	{
		List<StoreItemEntryVO> items = new List<StoreItemEntryVO>();
		Dictionary<string, StoreItemEntryVO> storeItems = StoreService.instance.cachedStoreItemsDict;
		if (storeItems != null)
		{
			foreach (StoreItemEntryVO item in storeItems.Values)
			{
				if (item.itemClass == itemClass)
				{
					items.Add(item);
				}
			}
		}
		if (items.Count == 0)
		{
			return;
		}

		StoreItemRow header = new StoreItemRow(headerMc, measureHeight(headerMc, DEFAULT_HEADER_HEIGHT), true);
		header.headerItemClass = itemClass;
		header.parentStore = this;
		this.contentWidget.addChild(header);
		this.itemRows.Add(header);

		float rowHeight = measureHeight(GameConstants.STORE_ITEM_MC, DEFAULT_ROW_HEIGHT);
		for (int i = 0; i < items.Count; i++)
		{
			StoreItemRow row = new StoreItemRow(GameConstants.STORE_ITEM_MC, rowHeight);
			row.parentStore = this;
			row.setItem(items[i]);
			this.contentWidget.addChild(row);
			this.itemRows.Add(row);
		}
	}

	private static float measureHeight(string symbol, float fallback)
	{
		float height = new MovieClip(symbol).height;
		return (height > 0) ? height : fallback;
	}

	/// <summary>
	/// Stacks the rows by their current heights; with a time above 0 they slide there.
	/// </summary>
	private void layoutRows(float time)
	{
		this.m_RowTops.Clear();
		float top = 0;
		for (int i = 0; i < this.itemRows.Count; i++)
		{
			StoreItemRow row = this.itemRows[i];
			top += row.marginTop;
			this.m_RowTops.Add(top);
			if (time > 0)
			{
				Tweener.addTween(row, Tweener.Hash("y", top, "time", time, "transition", Tweener.TransitionType.easeOutQuart));
			}
			else
			{
				row.y = top;
			}
			top += row.contentHeight + row.marginBottom;
		}
	}

	/// <summary>
	/// Called by a row that opened or finished closing: other open rows close, the rows make room,
	/// and an opened row is scrolled fully into view.
	/// </summary>
	public void notifyItemExpandChange(StoreItemRow row)
	{
		if (row.expanded)
		{
			for (int i = 0; i < this.itemRows.Count; i++)
			{
				StoreItemRow other = this.itemRows[i];
				if (other != row && other.expanded)
				{
					other.setExpanded(false, false);
				}
			}
		}

		layoutRows(ROW_LAYOUT_TIME);

		int index = this.itemRows.IndexOf(row);
		if (row.expanded && index >= 0)
		{
			float top = this.m_RowTops[index];
			float bottom = top + row.contentHeight;
			float viewHeight = this.container.rect.height;
			if (bottom > this.container.scrollOffset + viewHeight)
			{
				this.container.scrollOffset = bottom - viewHeight;
			}
			if (top < this.container.scrollOffset)
			{
				this.container.scrollOffset = top;
			}
		}
	}

	/// <summary>
	/// Shows the player's coins and has every row show its count, price and equipped state.
	/// </summary>
	public void refreshUIState()
	{
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		if (this.currency != null)
		{
			this.currency.setCoins(playerProgress.coins);
		}
		for (int i = 0; i < this.itemRows.Count; i++)
		{
			this.itemRows[i].refreshUIState();
		}
	}

	/// <summary>
	/// Scrolls the list so the header of the item class name (such as GameConstants.ITEMCLASS_PERKS)
	/// is at the top. A class without a section leaves the list where it is.
	/// </summary>
	public void scrollToHeaderName(string name)
	{
		for (int i = 0; i < this.itemRows.Count; i++)
		{
			StoreItemRow row = this.itemRows[i];
			if (row.isHeader && row.headerItemClass == name)
			{
				this.container.scrollOffset = (i < this.m_RowTops.Count) ? this.m_RowTops[i] : row.y;
				return;
			}
		}
	}

	public override void onActive()
	{
		this.localFadeIn(null, 0.7f, true);
		// On top of the fade and of any screen the store opened over.
		this.screen.parent.setChildIndex(this.screen, this.screen.parent.numChildren - 1);

		// The resting place is restored before the layout pass, in case a slide-out was still
		// running when the store reopened.
		Tweener.removeTweens(this.inner);
		this.inner.y = this.m_InnerY;
		this.screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));

		Tweener.addTween(this.inner, Tweener.Hash("y", this.inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0));
		this.inner.alpha = 1;
		this.inner.y = Screen.height + this.mcl.localScreenSize.y;
		this.screen.visible = true;

		initDefaultInteraction();

		CongaUIController.instance.eventDispatcher.addEventListener(PlayerCoinsChangeEvent.PLAYER_COINS_CHANGE_EVENT, onCoinsChange);

		refreshUIState();

		Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", "StoreScreen"));
		GameSoundManager.instance.playSfx(SfxConstants.SFX_PANEL_SLIDE_IN);
	}

	public override void onClose()
	{
		this.localFadeOut();
		CongaUIController.instance.eventDispatcher.removeEventListener(PlayerCoinsChangeEvent.PLAYER_COINS_CHANGE_EVENT, onCoinsChange);

		Tweener.removeTweens(this.inner);
		Tweener.addTween(this.inner, Tweener.Hash("y", Screen.height + 10, "alpha", 0, "time", 0.5f, "transition", Tweener.TransitionType.easeInBack, "delay", 0)).OnComplete(
			delegate()
			{
				// Hidden only once the slide-out is over; reopening removes this tween first.
				this.screen.visible = false;
			}
		);

		GameSoundManager.instance.playSfx(SfxConstants.SFX_PANEL_SLIDE_OUT);
	}

	public override void Update()
	{
		base.Update();

		if (!this.screenActive)
		{
			return;
		}

		// Rows within a screen's height of the list area build their art.
		float viewTop = this.container.scrollOffset - Screen.height;
		float viewBottom = this.container.scrollOffset + this.container.rect.height + Screen.height;
		for (int i = 0; i < this.itemRows.Count && i < this.m_RowTops.Count; i++)
		{
			StoreItemRow row = this.itemRows[i];
			if (row.isHeader || row.initialised)
			{
				continue;
			}
			float top = this.m_RowTops[i];
			if (top + row.contentHeight >= viewTop && top <= viewBottom)
			{
				row._createLazy();
			}
		}

		if (this.iconLoadQueue.Count > 0)
		{
			StoreItemRow iconRow = this.iconLoadQueue[0];
			this.iconLoadQueue.RemoveAt(0);
			iconRow.doLoadIcon();
		}
	}

	private void onCoinsChange(CEvent e)
	{
		PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
		if (this.currency != null)
		{
			this.currency.setCoins(playerProgress.coins);
			ButtonUtils.bounceAnim(this.currency);
		}
	}

	private void onBack(CEvent e)
	{
		ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);

		// The callbacks belong to the caller that opened the store this time, so they are cleared
		// before the next opening.
		Action<CongaUIScreen> closeEvent = this.onCloseEvent;
		this.onCloseEvent = null;
		this.onBuyEvent = null;
		this.onEquipEvent = null;

		if (closeEvent != null)
		{
			closeEvent(this);
		}
		else
		{
			CongaUIController.instance.closeModalScreen(this);
		}

		GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
	}
}
