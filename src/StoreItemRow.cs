/*
 * Builds one row of the store list: either a static header clip, or an item row whose clip is
 * created lazily and shows the item's icon, title, price, owned count and buy/equip buttons.
 * setItem must come before _createLazy, because _createLazy reads item. Once the clip reaches the
 * stage, onAddedToStage looks up its named parts and refresh sets every control from the player's
 * saved progress. Clicking the row runs setExpanded, which fades the detail parts in or out and
 * notifies the store. onBuy and onEquip change player progress, then call the store's
 * onBuyEvent/onEquipEvent or fall back to autoEquip.
 */
using UnityEngine;
using System;
using pumpkin.events;
using pumpkin.tweener;
using pumpkin.display;
using pumpkin.core.text;
using pumpkin.text;
using pumpkin.analytics;
using pumpkin.ui;
using pumpkin.swf;
using pumpkin.platform;

public class StoreItemRow : Sprite
{
	/// <summary>
	/// Clip address given to the MovieClip constructor, in the constructor for header rows and in
	/// _createLazy for item rows.
	/// </summary>
	public string m_Uri;
	public MovieClip screen;
	public StoreScreen parentStore;
	public bool expanded;
	public MovieClip expand_btn;
	public StoreItemEntryVO item;
	public MovieClip buy_btn;
	public MovieClip equip_btn;
	public MovieClip bg_0;
	public MovieClip bg_1;
	public TextField desc_txt;
	public TextField itemcnt_txt;
	public MovieClip iconContainer;
	public MovieClip itemactive_mc;
    public int itemCnt;
    public DisplayObject equipped_tick;
    public DisplayObject equipped_tick_small;
    /// <summary>
    /// Per-class switches that _createLazy sets from itemClass and refresh reads when deciding what
    /// to show.
    /// </summary>
    public bool enableEquip = true;
    public bool enableItemCount = true;
	public bool enableStoreAnims = true;

    /// <summary>
    /// Header rows stop in onAddedToStage right after the currency lookup, so they never get
    /// buttons, text fields or the expand listener.
    /// </summary>
    public bool isHeader;
    public string headerItemClass;
    
    /// <summary>
    /// Collapsed height from the constructor; contentHeight returns it while the row is not
    /// expanded.
    /// </summary>
    public float m_HeightState0;
    /// <summary>
    /// Expanded height, measured in onAddedToStage; it stays 0 until then.
    /// </summary>
    public float m_HeightState1;
    public float marginTop;
    public float marginBottom;
	
	public StoreItemRow(string uri,float initHeight,bool isHeader=false)
		{
		m_Uri = uri;
			m_HeightState0=initHeight;
            this.isHeader = isHeader;
            
            // The clear 1-pixel-wide rectangle gives the still-empty row its collapsed height so
            // it can be laid out before a clip exists; onAddedToStage clears it.
            graphics.drawSolidRectangle(Color.clear,0,0,1,initHeight);
    
        // Header rows get their clip at once, while item rows defer it to _createLazy. Only the
        // clip made in _createLazy gets the ADDED_TO_STAGE listener.
        if(isHeader)
        {
        screen=new MovieClip(m_Uri);
    screen.stop();
        addChild(screen);
        }
        
                
        enableStoreAnims = GameConfigVO.instance.enableStoreAnims;    
		}


    public CurrencyMc currency;    
	/// <summary>
	/// Looks up the clip's named parts. refresh and setExpanded use buy_btn, equip_btn, desc_txt
	/// and the other fields assigned here, so this must run before them.
	/// </summary>
	private void onAddedToStage(CEvent e)
	{
        screen.stop();
        graphics.clear();

        currency = screen.getChildByName<CurrencyMc> ("currency");

        
        if(isHeader)
        {
            return;
        }
        
	expand_btn= screen.getChildByName<MovieClip> ("expand_btn");
	// The listener is on the row itself, so a click anywhere on the row toggles expansion, not
	// only a click on expand_btn.
	base.addEventListener(MouseEvent.CLICK, onToggleExpand);
	expand_btn.stop();

	buy_btn= screen.getChildByName<MovieClip> ("buy_btn");
	ScreenUtils.createButtonWithLabel (buy_btn, "BUY", onBuy);

	equip_btn= screen.getChildByName<MovieClip> ("equip_btn");
	ScreenUtils.createButtonWithLabel (equip_btn, "EQUIP", onEquip);

	desc_txt = screen.getChildByName<TextField> ("desc_txt");

	itemcnt_txt = screen.getChildByName<TextField> ("itemcnt_txt");
        // Starts blank; refresh writes "x" plus the count once the player owns at least one.
        itemcnt_txt.text=string.Empty;

	itemactive_mc = screen.getChildByName<MovieClip> ("itemactive_mc");
        equipped_tick = screen.getChildByName("equipped_mc");
        equipped_tick_small = screen.getChildByName("equipped_tick_small");

            // Measured after the placeholder rectangle is cleared, so this is the full clip's
            // height; it becomes the expanded height that contentHeight reports.
            m_HeightState1 = height;
            refreshUIState();   
	}

    /// <summary>
    /// Entry point for redrawing the row. It is skipped until setItem has supplied an item, because
    /// refresh dereferences item.
    /// </summary>
    public void refreshUIState()
    {
        if (item != null)
        {
            refresh();
        }

    }
    
	public void setItem(StoreItemEntryVO item)
		{
			this.item = item;
		}

    /// <summary>
    /// Stops _createLazy from building twice, and keeps refresh a no-op until the clip exists.
    /// </summary>
    public bool initialised;
	
    /// <summary>
    /// Stays null for clothing until doLoadIcon runs; refresh checks for null before posing it.
    /// </summary>
    MovieClip iconMc;
	
    /// <summary>
    /// Lines further down use buy_btn, equip_btn and desc_txt, which are assigned in
    /// onAddedToStage, so they rely on that handler having run during the addChild call.
    /// </summary>
    public void _createLazy()
    {
        if(initialised)
            return;

            screen=new MovieClip(m_Uri);
            screen.stop();
			screen.addEventListener (CEvent.ADDED_TO_STAGE, onAddedToStage);
			addChild(screen);
            
            Tweener.addTween(this,Tweener.Hash("alpha", 1, "time", 0.5f));
        // Set before the refresh at the end, which would otherwise return early.
        initialised = true;

        iconContainer = screen.getChildByName<MovieClip> ("iconContainer");
        iconContainer.removeAllChildren();
        iconMc = null;
		// Clothing icons are not built here. They are queued once on the store (the Contains check
		// prevents duplicates) for a later doLoadIcon; other icons are built immediately.
		if (!string.IsNullOrEmpty (item.icon)) {
			
			if (item.itemClass == GameConstants.ITEMCLASS_CLOTHING) {
				if(!parentStore.iconLoadQueue.Contains(this))
					parentStore.iconLoadQueue.Add(this);
			} else {
                iconMc = new FrameRateDisplayObjectContainer(item.icon, 24);
			
				iconContainer.addChild (iconMc);
			}

		}

			
		var tf = screen.getChildByName<TextField> ("title_txt");
        tf.text = Localization.t(item.displayName).ToUpper();
        ButtonUtils.autoFitTextField(tf, new Vector2(0, -6), 0.1f);
			
        
        // Premium coin packs can neither be equipped nor counted, and clothing can be equipped but
        // shows no count. Every other class keeps the field defaults, both true.
        if(item.itemClass==GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE)
    {
        enableEquip=false;
        enableItemCount=false;
    }
        else if(item.itemClass==GameConstants.ITEMCLASS_CLOTHING)
        {
            enableItemCount=false;
            enableEquip=true;   
        }

			
        // Starts in the collapsed look: bg_0 is shown, and every part that setExpanded fades in
        // begins hidden at alpha 0.
        bg_0 = screen.getChildByName<MovieClip> ("bg_0");
	bg_0.alpha = 1;
	bg_0.visible = true;

	bg_1 = screen.getChildByName<MovieClip> ("bg_1");
	bg_1.alpha = 0;
	bg_1.visible = false;

	buy_btn.alpha = 0;
	buy_btn.visible = false;

	equip_btn.alpha = 0;
	equip_btn.visible = false;

	desc_txt.alpha = 0;
	desc_txt.visible = false;

	alpha = 0;

	refresh ();

    }

    /// <summary>
    /// Builds a queued clothing icon and fades it in over 0.5 s. It then calls refresh, which sets
    /// the icon's scale, frame and vertical offset now that iconMc exists.
    /// </summary>
    public void doLoadIcon()
    {
        iconContainer.removeAllChildren();
        
        
        iconMc = new FrameRateDisplayObjectContainer(item.icon, 24);
        
        iconContainer.addChild(iconMc);
        iconMc.alpha = 0;
        Tweener.addTween(iconMc, Tweener.Hash("alpha", 1, "time", 0.5f));
        
        refresh();
    }

	/// <summary>
	/// Returns early when the state is unchanged, so repeated calls don't restart tweens or sounds.
	/// Expanding notifies the store at once; collapsing notifies it only after the 0.25 s fade
	/// ends. Passing notifyParent false lets the store change a row without being called back.
	/// </summary>
	public void setExpanded(bool setting,bool notifyParent=true)
		{
			if (setting == expanded) {
				return;
			}

			expanded = setting;

		if (setting) {
			
				expand_btn.gotoAndStop (2);


				desc_txt.visible =true;
				desc_txt.text = Localization.t (item.displayDesc);

				bg_1.visible = true;

				buy_btn.visible = true;
				// equip_btn is hidden here while its alpha tweens up; the refresh at the end
				// decides whether it becomes visible.
				equip_btn.visible = false;
				desc_txt.visible = true;

				Tweener.addTween (bg_0, Tweener.Hash ("alpha", 0, "time", 0.5f, "transition", Tweener.TransitionType.easeOutQuart));
				Tweener.addTween (buy_btn, Tweener.Hash ("alpha", 1, "time", 0.5f, "transition", Tweener.TransitionType.easeOutQuart));
				Tweener.addTween (equip_btn, Tweener.Hash ("alpha", 1, "time", 0.5f, "transition", Tweener.TransitionType.easeOutQuart));
				Tweener.addTween (desc_txt, Tweener.Hash ("alpha", 1, "time", 0.5f, "transition", Tweener.TransitionType.easeOutQuart));
				// bg_0 is hidden only after bg_1 has fully faded in over it.
				Tweener.addTween (bg_1, Tweener.Hash ("alpha", 1, "time", 0.5f, "transition", Tweener.TransitionType.easeOutQuart)).OnComplete (()=>{
					bg_0.visible = false;
				});
			
				if(notifyParent && parentStore)
				parentStore.notifyItemExpandChange(this);

				GameSoundManager.instance.playSfx (SfxConstants.SFX_STORE_ITEM_ROW_OPEN);

			} else {

				expand_btn.gotoAndStop (1);


			// bg_0 must be visible before it fades back in. bg_1 and desc_txt are hidden in the
			// completion callback, after their fade.
			bg_0.visible = true;
			Tweener.addTween (bg_1, Tweener.Hash ("alpha", 0, "time", 0.25f, "transition", Tweener.TransitionType.easeOutQuart));
			Tweener.addTween (equip_btn, Tweener.Hash ("alpha", 0, "time", 0.25f, "transition", Tweener.TransitionType.easeOutQuart));
			Tweener.addTween (buy_btn, Tweener.Hash ("alpha", 0, "time", 0.25f, "transition", Tweener.TransitionType.easeOutQuart));
			Tweener.addTween (desc_txt, Tweener.Hash ("alpha", 0, "time", 0.25f, "transition", Tweener.TransitionType.easeOutQuart));
			Tweener.addTween (bg_0, Tweener.Hash ("alpha", 1, "time", 0.25f, "transition", Tweener.TransitionType.easeOutQuart))
				.OnComplete (()=>{
					bg_1.visible=false;
				desc_txt.visible = false;
				buy_btn.visible = false;
				if(notifyParent && parentStore)
					parentStore.notifyItemExpandChange(this);

				});
				

				GameSoundManager.instance.playSfx (SfxConstants.SFX_STORE_ITEM_ROW_CLOSE);
			}

			// Recomputes the buy and equip button visibility, which both depend on the new
			// expanded value.
			refresh ();

		
		}

	private void onToggleExpand(CEvent e)
		{
			setExpanded(!expanded);
		}

    /// <summary>
    /// Returns the first empty loadout slot and records it in parentStore.bestSlotId. Only indices
    /// below both loadoutSlotsAvailable and MAX_LOADOUT_SLOTS - 1 are scanned. When none is empty
    /// it cycles instead: with 3 available slots all filled and bestSlotId 2, bestSlotId becomes 3,
    /// wraps to 0, and 0 is returned. parentStore must be set.
    /// </summary>
    private int getNextBestTargetSlotId()
    {
        PlayerProgressVO playerProgress=GameConfigComponent.instance.playerProgress;

        for (int i=0; i<playerProgress.loadoutSlotsAvailable; i++)
        {
            if (i >= GameConstants.MAX_LOADOUT_SLOTS-1)
                break;
            var slotItem=playerProgress.getLoadoutSlot(i);
            if (slotItem == null)
            {
               
                parentStore.bestSlotId=i;
                return i;
            }
        }
        UnityEngine.Debug.Log("no free bestSlotId = "+parentStore.bestSlotId);
        parentStore.bestSlotId++;
        if (parentStore.bestSlotId >= playerProgress.loadoutSlotsAvailable)
        {
            UnityEngine.Debug.Log("wrap best slot");
            parentStore.bestSlotId = 0;
        }


        return parentStore.bestSlotId;
    }

	/// <summary>
	/// Redraws every state-dependent part from player progress: count label, buy/equip visibility,
	/// equipped ticks, clothing icon pose, active marker and price.
	/// </summary>
	private void refresh()
	{

        if (!initialised)
            return;

        PlayerProgressVO playerProgress=GameConfigComponent.instance.playerProgress;

        itemCnt=playerProgress.getPurchaseItemCount(item.name);
        // A count of 0 hides the label; a count of 3 shows "x3", unless counts are disabled for
        // this class.
        if (itemCnt == 0)
        {
            itemcnt_txt.visible = false;
            
        }
        else
        {
            itemcnt_txt.visible = enableItemCount;
            itemcnt_txt.text = "x" + itemCnt;
        }        

        // With a store target slot of 0 or more, the item counts as equipped only if that exact
        // slot holds it; with a negative target, any loadout slot counts. Without a store it stays
        // false.
        bool isEquippedInBestSlot = false;
        if (parentStore)
        {
            if (parentStore.targetSlotId >= 0)
            {
                var slotItem = playerProgress.getLoadoutSlot(parentStore.targetSlotId);
                
                if (slotItem != null)
                    isEquippedInBestSlot = (slotItem.itemId == item.name);
            }
            else
            {
                isEquippedInBestSlot=playerProgress.hasItemLoadout(item.name);
            }
        }
        
        // For example, with maxCount 5 and 5 owned, the buy button is hidden even when the row is
        // expanded.
        buy_btn.visible = itemCnt<item.maxCount && expanded;
        equipped_tick.visible=playerProgress.hasItemLoadout(item.name);
        equipped_tick_small.visible=false;

        if(item.itemClass==GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE)
        {
            equipped_tick.visible=false;
            equip_btn.visible=false;
        }
        else if(item.itemClass==GameConstants.ITEMCLASS_CLOTHING)
        {
            // Clothing counts as worn when the body or head skin is this item. That result goes to
            // the small tick, and the large tick is hidden.
            equipped_tick.visible = ( playerProgress.getSkinItem(PlayerProgressVO.PART_BODY)==item || playerProgress.getSkinItem(PlayerProgressVO.PART_HEAD)==item);
            equip_btn.visible = itemCnt > 0 && !equipped_tick.visible && expanded;
            equipped_tick_small.visible=equipped_tick.visible;
            equipped_tick.visible = false;

            // Both poses use 1.5 scale. Body items hold frame 6 and sit 20 higher; other parts
            // play and sit 20 lower. With store animations off, both end stopped, the others also
            // on frame 6.
            if (item.partIdProp == PlayerProgressVO.PART_BODY)
            {
                
                iconContainer.scaleY = iconContainer.scaleX = 1.5f;
                if (iconMc != null)
                {
                    iconMc.gotoAndStop(6);
                    iconMc.y = -20;
                    if (!enableStoreAnims)
                        iconMc.stopAll();
                }

            }
            else
            {
                iconContainer.scaleY = iconContainer.scaleX = 1.5f;
                if (iconMc != null)
                {
                    iconMc.play();
                    iconMc.y = 20;

                    if (!enableStoreAnims)
                    {
                        iconMc.gotoAndStop(6);
                        iconMc.stopAll();
                    }
                }
            }
            
        }
        else
        {
            // For other classes, equip shows only if equipping is enabled, the item is owned, the
            // row is expanded, and the item is not already in the target slot as computed above.
            equip_btn.visible =enableEquip && itemCnt > 0 && expanded && !isEquippedInBestSlot;
            equipped_tick.visible=playerProgress.hasItemLoadout(item.name);
        }

                
        itemactive_mc.visible = enableItemCount &&( itemCnt > 0);

        // Coin packs are priced through setCurrency(0); every other item shows purchaseCost as
        // coins.
        if(item.itemClass==GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE)
        {
        currency.setCurrency(0);
        }
        else
        {
        currency.setCoins(item.purchaseCost);
        }        
    }



	/// <summary>
	/// Does nothing without a store, and stops once the player owns maxCount. Coin packs go through
	/// the payment service; other items are paid for in coins.
	/// </summary>
	private void onBuy(CEvent e)
	{
        PlayerProgressVO playerProgress=GameConfigComponent.instance.playerProgress;
        
        if(parentStore==null) return;

        e.cancel();
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);

        if (playerProgress.getPurchaseItemCount( item.name) >= item.maxCount)
        {
            return;
        }

        if(item.itemClass==GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE)
        {
            Analytics.track(GameConstants.TRACK_PURCHAESMANAGER_ORDER_BEGIN,CoreApplication.Hash("productId",item.name,"c",playerProgress.coins,"sku",item.SKUProp));

            PurchaseInfo orderInfo=new PurchaseInfo(item.SKUProp,true);
            
            UnityEngine.Debug.Log("Begin purchase " + item.SKUProp);
           
           
            // The payment request starts only after the modal loading screen finishes showing.
            // Both the success and fail callbacks hide it over 0.5 s before showing their message
            // box.
            LoadingScreenComponent.instance.showLoadingScreenModal(GameConfigVO.instance.purchaseLoadingScreenTimeout).OnComplete(()=>
            {
            PumpkinPayments.instance.purchaseProduct(orderInfo,
                                                     (g) => //success
                {
                    UnityEngine.Debug.Log("Purchase complete "+g.purchaseInfo.sku);

                    // The pack adds item.count coins. Progress is saved at once, and a
                    // coins-changed event is dispatched through the UI controller.
                    playerProgress.offsetCoins(item.count);
                    GameConfigComponent.instance.playerProgress.saveToPrefs();

                    CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerCoinsChangeEvent());
					
					LoadingScreenComponent.instance.hideLoadingScreenModal(0.5f).OnComplete(()=>
					                                                {	
						if(equipped_tick!=null)
							equipped_tick.visible=true;
						
						// amt uses group separators, so 12500 becomes "12,500" under the current
						// culture.
						string copy=Localization.t("ID_STORE_PURCHASECOINS_SUCCESS_TXT_"+item.name,CoreApplication.Hash("amt",item.count.ToString("#,##0"),"item",item.displayDesc)).ToUpper();										
						string okLabel=Localization.t("ID_STORE_PURCHASECOINS_SUCCESS_OK").ToUpper();				               
                    
						MessageBoxScreen msgBox=CongaUIController.instance.showMessageBox(   Localization.t("ID_STORE_PURCHASECOINS_SUCCESS_TITLE"),copy,true,"swf/ui/store_screen.swf:PurchaseCoinsConfirm",okLabel);
						// Closing the confirmation reopens the store.
						msgBox.onCloseEvent=(obj)=>
						{
						                        
						CongaUIController.instance.showStoreScreen(true);
						};

						

						msgBox.setIcon(item.icon);

						GameSoundManager.instance.playSfx (SfxConstants.SFX_CONFIRM_PURCHASE_THANKS);

					});
                    Analytics.track(GameConstants.TRACK_PURCHAESMANAGER_ORDER_COMPLETE,CoreApplication.Hash("productId", item.name));

                    // Sends the product id and the new coin balance to the server's
                    // notify-purchase endpoint.
                    string _url = BuildInfoBehaviour.buildInfo.getKeyValue("baseServerUrl");
                    AnalyticsComponent.instance.customApiCall(_url + GameConstants.URL_ENDPOINT_API_NOTIFYPURCHASE, CoreApplication.Hash("productId",item.name,"c",playerProgress.coins));
                                        
                    playerProgress.premiumPurchaseCnt++;

                }
                                                    ,
                                                     (g) => //fail
                {


					
                    UnityEngine.Debug.Log("Purchase failed");
					
					LoadingScreenComponent.instance.hideLoadingScreenModal(0.5f).OnComplete(()=>
					                                                {
					CongaUIController.instance.showMessageBox("ERROR","Purchase failed").onCloseEvent=(obj)=>
						{
						                        
						CongaUIController.instance.showStoreScreen(true);
						      
						};
					});

                    Analytics.track(GameConstants.TRACK_PURCHAESMANAGER_ORDER_FAIL,CoreApplication.Hash("productId", item.name));
                });
            });
        }
        else
        {
                      
            // A negative purchaseCost skips the purchase entirely; only the click sound plays.
            if (item.purchaseCost >= 0)
            {                
                


                // A cost above the balance, such as 150 with 100 coins, shows the out-of-coins box
                // and returns without spending. Its close and confirm callbacks both reopen the
                // store, and a confirmed box also scrolls to the coin-pack header.
                if (item.purchaseCost > playerProgress.coins)
                {
                    MessageBoxScreen msgBox=CongaUIController.instance.showNoMoreCoinsMessagebox();
					msgBox.onCloseEvent=(obj)=>
					{
					StoreScreen storeScreen= CongaUIController.instance.showStoreScreen(true);
						if(msgBox.confirmed)
							storeScreen.scrollToHeaderName(GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE);
					};
					
					msgBox.onConfirmEvent=(obj)=>
					{
						StoreScreen storeScreen=CongaUIController.instance.showStoreScreen(true);		
						if(msgBox.confirmed)
							storeScreen.scrollToHeaderName(GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE);
					};
                    Analytics.track(GameConstants.TRACK_PURCHAES_ITEM_INSUFFICIENT_COINS, CoreApplication.Hash("productId", item.name, "c", playerProgress.coins));
                    return;
                }
                
                // Coins are deducted before the item count is raised and saved. refresh then
                // updates the count and buttons.
                playerProgress.offsetCoins(-item.purchaseCost);
                CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerCoinsChangeEvent());
                Analytics.track(GameConstants.TRACK_PURCHAES_ITEM_SUCCESS, CoreApplication.Hash("productId", item.name, "c", playerProgress.coins));                
                
                playerProgress.offsetPurchaseItem(item.name,1);
                GameConfigComponent.instance.playerProgress.saveToPrefs();
                    
                refresh();

                ButtonUtils.bounceAnim(iconContainer);

                // A store-supplied onBuyEvent replaces the default autoEquip.
                if (parentStore.onBuyEvent != null)
                {
                    parentStore.onBuyEvent(item);
                }else{
                    autoEquip();
                }
            }


        }

            GameSoundManager.instance.playSfx (SfxConstants.SFX_STORE_BUY_BTN_CLICK);
        }

	/// <summary>
	/// e is null when this is called directly; the click bounce and cancel are skipped then.
	/// Clothing is applied to its skin part right away. For every class, the method then continues
	/// only if itemCnt from the last refresh is above 0, running onEquipEvent or autoEquip and
	/// tracking the equip. parentStore must be set by that point.
	/// </summary>
	private void onEquip(CEvent e)
	{
        PlayerProgressVO playerProgress=GameConfigComponent.instance.playerProgress;

        
        if(e!=null)
        {
            ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
            e.cancel();
        }


		if(item.itemClass==GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE)
        {
            
        }
        else if(item.itemClass==GameConstants.ITEMCLASS_CLOTHING)
            {
            playerProgress.setSkinItem(item.partIdProp,item.name);

			// Uses the store's refreshUIState when a store exists; otherwise only this row
			// refreshes.
			if(parentStore)
					parentStore.refreshUIState();
			else
				refresh();

			ButtonUtils.bounceAnim(iconContainer);

            }
            

            if (itemCnt<=0)
            {
                return;
            }
            
        
            if (parentStore.onEquipEvent != null)
            {
                parentStore.onEquipEvent(item);
            }
            else
            {
                autoEquip();
            }
        
        Analytics.track(GameConstants.TRACK_STORE_EQUIP_ITEM,CoreApplication.Hash("productId",item.name));

        GameSoundManager.instance.playSfx(SfxConstants.SFX_STORE_EQUIP_BTN_CLICK);
    }

    /// <summary>
    /// For every item class, moves the store's target slot to the next best slot. Only perks are
    /// actually written into that slot and followed by a store refresh.
    /// </summary>
    public void autoEquip()
    {
        parentStore.targetSlotId = getNextBestTargetSlotId();
            UnityEngine.Debug.Log("Auto-select slot "+parentStore.targetSlotId);


            if (item.itemClass == GameConstants.ITEMCLASS_PERKS)
            {
                GameConfigComponent.instance.playerProgress.setLoadoutSlot(parentStore.targetSlotId,item.name);
                parentStore.refreshUIState();
            }

        
    }

	/// <summary>
	/// Collapsed rows report the constructor height, and expanded rows the height measured in
	/// onAddedToStage.
	/// </summary>
	public float contentHeight
	{
		get 
			{
            
				return expanded ? m_HeightState1 : m_HeightState0;
			
			}
	}

	public float expandedHeight
		{
			get 
			{
				return ( m_HeightState1 );
			}
		}
}
