/*
 * Redeems a promo code typed into a message box. Confirming shows a loading modal and, once it is
 * up, starts a coroutine with the text from message_txt. The coroutine calls the redeem endpoint
 * with the escaped code and the device UUID, and decodes the JSON reply into a PromoRedeemVO. It
 * then applies the reward matching actionId, saves progress and shows the result. On close, the
 * menu scene is reloaded on its map when levels were unlocked; otherwise only this modal is
 * closed.
 */
using System;
using System.Collections;
using pumpkin.core;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using pumpkin.tweener;
using pumpkin.utils;
using pumpkin.text;
using pumpkin.swf;
using pumpkin.ui;
using pumpkin.core.text;
using Tweener = pumpkin.tweener.Tweener;
using pumpkin.analytics;
using pumpkin.core.serialization.json;

public class PromoCodeScreen : MessageBoxScreen
{

    public PromoCodeScreen() : base()
    {

    }

    #region init
    private void Awake()
    {
        // Chooses which message box clip the base screen builds for this dialog.
        messageBoxMc = GameConstants.PROMOCODEBOX_MC;
    }
    #endregion

    public override void onConfirm(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);

        // show loading ui
        LoadingScreenComponent.instance.showLoadingScreenModal().OnComplete(() =>
        {
           
            // code
            TextField t = inner.getChildByName<TextField>("message_txt");

            // The request starts only after the loading modal has finished showing, so the player
            // cannot edit or resubmit the code meanwhile.
            StartCoroutine( CoApiRequest(t.text) );

        });
    }


    IEnumerator CoApiRequest(string code)
    {
        Debug.Log("CoApiRequest " + code);

        var baseServerUrl = BuildInfoBehaviour.buildInfo.getKeyValue("baseServerUrl");
        // The code is URL-escaped so characters such as spaces or slashes cannot break the path
        // segments.
        var url = baseServerUrl + GameConstants.URL_ENDPOINT_API_REDEEMPROMO + "/code/" + WWW.EscapeURL(code) + "/uid/" + UUID.uuid;
        Debug.Log("url=" +url);

        Analytics.track(GameConstants.TRACK_APP_PROMOREDEEM_TRY, CoreApplication.Hash("code", code));

        WWW www = new WWW(url);

        yield return www;

        // Only transport errors take this branch; any reply that arrives is decoded and handled as
        // a result below.
        if (www.error != null)
        {
            // error
            Analytics.track(GameConstants.TRACK_APP_PROMOREDEEM_FAIL, CoreApplication.Hash("error", "" + www.error));

            // close ui
            LoadingScreenComponent.instance.hideLoadingScreenModal().OnComplete(() =>
            {
                CongaUIController.instance.showMessageBox("ERROR", "Promocode failed", true).onCloseEvent = (CongaUIScreen obj) =>
                {
                };
            });
        }
        else
        {
            // ok

            bool doReloadMapOnConfirm = false;

            PromoRedeemVO promoResult = new PromoRedeemVO();
            promoResult.copyFrom(JSON.decode(   www.text  , false));

            Debug.Log("Promo result: " + promoResult.toJson());

            if( (promoResult.actionId == GameConstants.PROMO_ACTION_GIVECOINS) && (promoResult.amt > 0) )
            {
                // give coins
                Debug.Log("Givem some coins: " + promoResult.amt);

                // Truncates amt to an int, so 2.9 grants 2 coins.
                GameConfigComponent.instance.playerProgress.offsetCoins( (int) promoResult.amt);

                CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerCoinsChangeEvent());
                GameConfigComponent.instance.playerProgress.saveToPrefs();
            }
            else
            if ((promoResult.actionId == GameConstants.PROMO_ACTION_GIVEITEM) && (promoResult.amt > 0) && !String.IsNullOrEmpty(promoResult.itemId))
            {
                // give item
                Debug.Log("Givem items coins: " + promoResult.itemId);

                // Grants exactly one of the item whatever positive amt is sent. The coin-change
                // event is dispatched here too so UI listening for it refreshes.
                GameConfigComponent.instance.playerProgress.offsetPurchaseItem(promoResult.itemId,1);

                CongaUIController.instance.eventDispatcher.dispatchEvent(new PlayerCoinsChangeEvent());
                GameConfigComponent.instance.playerProgress.saveToPrefs();
            }
            else
            if ((promoResult.actionId == GameConstants.PROMO_ACTION_UNLOCK_LEVEL) && (promoResult.amt > 0) && !String.IsNullOrEmpty(promoResult.itemId))
            {
                // Unlock levelId
                Debug.Log("Unlock level: " + promoResult.itemId);

                var levelInfo = MapService.instance.findLevelById(promoResult.itemId);

                // An unknown level id sets a failure message and leaves doReloadMapOnConfirm
                // false, so the dialog just closes the modal.
                if(levelInfo == null)
                {
                    promoResult.message = "Failed to unlock level";
                    Debug.LogError("Promocode level id invalid: " + promoResult.itemId);
                }
                else
                {
                    // found
                    levelInfo.unlockLevel(false, true, true);
                    GameConfigComponent.instance.playerProgress.saveToPrefs();

                    // need to reload the map screen now!
                    doReloadMapOnConfirm = true;
                }

            }
            else
            if (promoResult.actionId == GameConstants.PROMO_ACTION_UNLOCK_ALL)
            {

                // Unlocks every level returned by the map service, then saves progress once after
                // the loop.
                var levels = MapService.instance.getAllLevels(true);
                for (int i = 0; i < levels.Count; ++i)
                {
                    levels[i].unlockLevel(false, true, true);
                }
                GameConfigComponent.instance.playerProgress.saveToPrefs();

                // need to reload the map screen now!
                doReloadMapOnConfirm = true;
            }
            else
            if (promoResult.actionId == GameConstants.PROMO_ACTION_ENABLE_CONSOLE)
            {
                // Only amt exactly 1 enables the console; any other value disables it.
                GameConfigVO.instance.enableConsole = promoResult.amt == 1;
                GameConfigComponent.instance.OnConsoleChanges();
                GameConfigVO.instance.saveToPrefs();
            }
            else
            {

                promoResult.message = "Lol, that code did absolutely nothing!";

            }


            // Keeps a message sent by the server, or one set by a branch above, and falls back to
            // a generic text only when none was set.
            if (string.IsNullOrEmpty(promoResult.message))
            {
                promoResult.message = "Code redeemed";
            }

            // close ui
            LoadingScreenComponent.instance.hideLoadingScreenModal().OnComplete(() =>
            {
                CongaUIController.instance.showMessageBox("DONE", promoResult.message, true).onCloseEvent = (CongaUIScreen obj) =>
                {

                    // if levels unlocked, reload map screen so we can see the new level
                    if (doReloadMapOnConfirm)
                    {

                        // Reloads the menu scene on its map view so newly unlocked levels show,
                        // instead of just closing the modal.
                        CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, new MenuOptionsVO("map"));

                    } else {

                        CongaUIController.instance.closeModalScreen(this);

                    }

                };
            });

            // Records a successful redeem with the decoded result as JSON, after the reward has
            // been applied.
            Analytics.track(GameConstants.TRACK_APP_PROMOREDEEM_OK, CoreApplication.Hash("error", "" + promoResult.toJson()));
        }
    }

    
}
