/*
 * Keeps one scene-wide controller for the overlay UI. Awake stores it in the static instance and
 * creates its event dispatcher. Each screen is added lazily as a component on the controller's own
 * GameObject and cached in a field, so later calls reuse the same instance along with whatever
 * state it still holds. Full screens go through setActiveScreen, which closes every modal and the
 * previous active screen. Dialogs go on modalStack, whose last entry is the top modal that
 * CongaUIScreen.Update checks through isTopModal before handling input.
 */
using UnityEngine;
using pumpkin.text;
using pumpkin.core.text;
using pumpkin.display;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.tweener;


public class CongaUIController : MonoBehaviour
{
    /// <summary>
    /// The full screen currently shown; modals are tracked separately in modalStack.
    /// </summary>
    public CongaUIScreen activeScreen;
    /// <summary>
    /// Null until Awake runs; CongaUIScreen.Update and showNoMoreCoinsMessagebox reach the
    /// controller through it.
    /// </summary>
    public static CongaUIController instance;

    public MenuScreen menu;
    public MapScreen map;
    public LevelEndScreen endLevelIntance;
    public PauseScreen pauseScreenInstance;
    public StoreScreen store;
    public MessageBoxScreen messageBoxInstance;
    public PlayerLevelScreen playerLevelInstance;
    public SettingsScreen settingsScreen;
    public ZnakeMenuScreen znakeMenu;
    
    /// <summary>
    /// Full-screen black sprite shared by initFade, fadeIn and fadeOut, built on first use by
    /// _createFade.
    /// </summary>
    public Sprite screenFade;
    public EventDispatcher eventDispatcher;

    /// <summary>
    /// Cached private screens, created on first show like the public fields above.
    /// </summary>
    PromoCodeScreen promoCodeInstance;
    LevelUpScreen levelUpInstance;
    NewBestScoreScreen newBestScoreScreen;
    LevelSkirmishScreen skirmishInstance;
    public LevelInfoScreen levelInfo;
    StatsScreen statsScreen;

    /// <summary>
    /// Open modals in opening order; the last entry is the top one.
    /// </summary>
    public List<CongaUIScreen> modalStack = new List<CongaUIScreen>();

    void Awake()
    {
        CongaUIController.instance = this;
        eventDispatcher = new EventDispatcher();
    }

    /// <summary>
    /// True while any modal is open; the active screen does not count.
    /// </summary>
    public bool hasModal()
    {
        return (modalStack.Count > 0);
    }

    /// <summary>
    /// Draws a black rectangle ten times the screen's width and height from the stage origin, adds
    /// it to the overlay stage, and leaves it hidden at alpha 1.
    /// </summary>
    void _createFade()
    {
        this.screenFade = new Sprite();
        this.screenFade.graphics.drawSolidRectangle(Color.black, 0, 0, Screen.width * 10, Screen.height * 10);
        MovieClipOverlayCameraBehaviour.instance.stage.addChild(this.screenFade);
        this.screenFade.visible = false;
        this.screenFade.alpha = 1;
    }

    /// <summary>
    /// Shows the fade at once at alpha v, with no tween, above every other child of its parent. For
    /// example, initFade(0.5f) leaves a half-dark overlay until another fade call changes it.
    /// </summary>
    public void initFade(float v = 1)
    {
        if (this.screenFade == null)
        {
            _createFade();
        }
        this.screenFade.alpha = v;
        this.screenFade.visible = true;
        (this.screenFade.parent as DisplayObjectContainer).setChildIndex(this.screenFade, (this.screenFade.parent as DisplayObjectContainer).numChildren - 1);
    }

    /// <summary>
    /// Moves the fade to the top child index, then tweens its alpha to the given value over a time
    /// of 1. When the sprite is created here its alpha starts at 0, so the default call darkens
    /// from clear to fully black. onComplete, when given, is attached to the tween.
    /// </summary>
    public void fadeIn(TweenerObj.Callback onComplete = null, float alpha = 1)
    {
        if (this.screenFade == null)
        {
            _createFade();
            this.screenFade.alpha = 0;
        }

        (this.screenFade.parent as DisplayObjectContainer).setChildIndex(this.screenFade, (this.screenFade.parent as DisplayObjectContainer).numChildren - 1);

        this.screenFade.visible = true;
        TweenerObj tweenerObj = Tweener.addTween(this.screenFade, Tweener.Hash("alpha", alpha, "time", 1));
        if (onComplete != null)
        {
            tweenerObj.OnComplete(onComplete);
        }
    }

    /// <summary>
    /// Tweens alpha back to 0 from the top child index and returns the tween, so callers can attach
    /// more work; onComplete, when given, is attached as well.
    /// </summary>
    public TweenerObj fadeOut(TweenerObj.Callback onComplete = null)
    {
        if (this.screenFade == null)
        {
            _createFade();
            this.screenFade.alpha = 0;
        }

        (this.screenFade.parent as DisplayObjectContainer).setChildIndex(this.screenFade, (this.screenFade.parent as DisplayObjectContainer).numChildren - 1);

        TweenerObj tweenerObj = Tweener.addTween(this.screenFade, Tweener.Hash("alpha", 0, "time", 1));
        if (onComplete != null)
        {
            this.screenFade.visible = false;
            tweenerObj.OnComplete(onComplete);
        }
        return tweenerObj;
    }

    /// <summary>
    /// Reloads the menu level with options naming "map", rather than swapping screens in place as
    /// mapScreen does.
    /// </summary>
    public void backToMapScreen()
    {
        MenuOptionsVO options = new MenuOptionsVO("map");
        CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, options);
    }

    public void backToMenu()
    {
        // Unity's object test treats a destroyed component as missing, so it is added again.
        if (!this.menu)
        {
            this.menu = base.gameObject.AddComponent<MenuScreen>();
        }
        // Closes every modal and the previous active screen before activating the menu.
        this.setActiveScreen(this.menu);
    }

    public void mapScreen()
    {
        if (!this.map)
        {
            this.map = base.gameObject.AddComponent<MapScreen>();
        }
        this.setActiveScreen(this.map);
    }



    /// <summary>
    /// Default items are added only when the component is created, and targetSlotId is reset to -1
    /// on every show. With modal2 true, the store stacks above the open modals through
    /// addModalScreen2; with false, all of them are closed first.
    /// </summary>
    public StoreScreen showStoreScreen(bool modal2 = false)
    {
        if (!this.store)
        {
            this.store = base.gameObject.AddComponent<StoreScreen>();
            this.store.addDefaultItems();
        }

        this.store.targetSlotId = -1;

        if (modal2)
        {
            this.addModalScreen2(this.store);
        }
        else
        {
            this.addModalScreen(this.store);
        }

        return this.store;
    }


    /// <summary>
    /// As with the store, default items are added once, on creation; the settings screen replaces
    /// any open modals.
    /// </summary>
    public SettingsScreen showSettingScreen()
    {
        if (!this.settingsScreen)
        {
            this.settingsScreen = base.gameObject.AddComponent<SettingsScreen>();
            this.settingsScreen.addDefaultItems();
        }

        this.addModalScreen(this.settingsScreen);

        return this.settingsScreen;
    }

    /// <summary>
    /// Loads the level info and stats into the end screen before it is activated, then shows it as
    /// the only modal.
    /// </summary>
    public LevelEndScreen showEndLevel(MapLevelInfoVO levelInfo, LevelStatsVO levelStats)
    {
        if (!this.endLevelIntance)
        {
            this.endLevelIntance = base.gameObject.AddComponent<LevelEndScreen>();
        }
        this.endLevelIntance.setLevelInfoWithStats(levelInfo, levelStats);
        this.addModalScreen(this.endLevelIntance);
        return this.endLevelIntance;
    }

    /// <summary>
    /// The level info is set before activation, and any other open modals are closed.
    /// </summary>
    public void showPauseScreen(MapLevelInfoVO levelInfo)
    {
        if (!this.pauseScreenInstance)
        {
            this.pauseScreenInstance = base.gameObject.AddComponent<PauseScreen>();
        }
        this.pauseScreenInstance.setLevelInfo(levelInfo);
        this.addModalScreen(this.pauseScreenInstance);
    }

    /// <summary>
    /// One MessageBoxScreen instance serves both showMessageBox and showMessageOkCancelBox. A null
    /// or empty customMc selects MESSAGEBOX1_MC. confirmText is assigned only when non-empty, so an
    /// earlier value stays on the shared instance. allowModalStack true keeps other modals open.
    /// Title and message are assigned after activation.
    /// </summary>
    public MessageBoxScreen showMessageBox(string title, string message, bool allowModalStack = false, string customMc = null, string confirmText = null)
    {
        if (!this.messageBoxInstance)
        {
            this.messageBoxInstance = base.gameObject.AddComponent<MessageBoxScreen>();
        }

        if (!string.IsNullOrEmpty(customMc))
        {
            this.messageBoxInstance.messageBoxMc = customMc;
        }
        else
        {
            this.messageBoxInstance.messageBoxMc = GameConstants.MESSAGEBOX1_MC;
        }

        if (!string.IsNullOrEmpty(confirmText))
        {
            this.messageBoxInstance.confirmText = confirmText;
        }

        this.addModalScreen(this.messageBoxInstance, allowModalStack);
        this.messageBoxInstance.title = title;
        this.messageBoxInstance.message = message;
        return this.messageBoxInstance;
    }

    /// <summary>
    /// Uses the same shared box with the MESSAGEBOX2_MC clip, always replaces open modals, and
    /// leaves confirmText as it was.
    /// </summary>
    public MessageBoxScreen showMessageOkCancelBox(string title, string message)
    {
        if (!this.messageBoxInstance)
        {
            this.messageBoxInstance = base.gameObject.AddComponent<MessageBoxScreen>();
        }

        this.messageBoxInstance.messageBoxMc = GameConstants.MESSAGEBOX2_MC;

        this.addModalScreen(this.messageBoxInstance);
        this.messageBoxInstance.title = title;
        this.messageBoxInstance.message = message;
        return this.messageBoxInstance;
    }

    public PromoCodeScreen showPromoCodeScreen()
    {
        if (!this.promoCodeInstance)
        {
            this.promoCodeInstance = base.gameObject.AddComponent<PromoCodeScreen>();
        }
        this.addModalScreen(promoCodeInstance);

        return this.promoCodeInstance;
    }

    /// <summary>
    /// The player level, level-up and new-best-score screens go through addModalScreen2, so they
    /// open above any modals already showing instead of closing them.
    /// </summary>
    public PlayerLevelScreen showPlayerLevel(bool isRewardAnim = false)
    {
        if (!this.playerLevelInstance)
        {
            this.playerLevelInstance = base.gameObject.AddComponent<PlayerLevelScreen>();
        }

        this.playerLevelInstance.isRewardAnim = isRewardAnim;
        this.addModalScreen2(playerLevelInstance);

        return this.playerLevelInstance;
    }

    public LevelUpScreen showLevelUp(bool isRewardAnim = false)
    {
        if (!this.levelUpInstance)
        {
            this.levelUpInstance = base.gameObject.AddComponent<LevelUpScreen>();
        }

        this.levelUpInstance.isRewardAnim = isRewardAnim;
        this.addModalScreen2(levelUpInstance);

        return this.levelUpInstance;
    }


    /// <summary>
    /// zombieCount is stored on the screen before it is activated.
    /// </summary>
    public NewBestScoreScreen showNewBestScoreScreen(int zombieCount)
    {
        if (!this.newBestScoreScreen)
        {
            this.newBestScoreScreen = base.gameObject.AddComponent<NewBestScoreScreen>();
        }

        this.newBestScoreScreen.zombieCount = zombieCount;
        this.addModalScreen2(this.newBestScoreScreen);

        return this.newBestScoreScreen;
    }

    public LevelSkirmishScreen showLevelSkirmishScreen()
    {
        if (!this.skirmishInstance)
        {
            this.skirmishInstance = base.gameObject.AddComponent<LevelSkirmishScreen>();
        }
        this.addModalScreen(skirmishInstance);

        return this.skirmishInstance;
    }

    /// <summary>
    /// The entry is stored in m_LevelInfo before activation.
    /// </summary>
    public LevelInfoScreen showLevelInfoScreen(MapLevelInfoVO levelInfoEntry)
    {
        if (!this.levelInfo)
        {
            this.levelInfo = base.gameObject.AddComponent<LevelInfoScreen>();
        }
        this.levelInfo.m_LevelInfo = levelInfoEntry;
        this.addModalScreen(levelInfo);

        return this.levelInfo;
    }

    public StatsScreen showStatsScreen()
    {
        if (!this.statsScreen)
        {
            this.statsScreen = base.gameObject.AddComponent<StatsScreen>();
        }
        this.addModalScreen(statsScreen);

        return this.statsScreen;
    }

    /// <summary>
    /// Plays the open sound, then shows the message box with the store's out-of-coins clip. The
    /// localization id passed as confirmText depends on enableInApps; the NOIAP id is used when
    /// in-app purchases are off.
    /// </summary>
    public MessageBoxScreen showNoMoreCoinsMessagebox()
    {
        GameSoundManager.instance.playSfx(SfxConstants.SFX_GETMORE_COINS_OPEN);
        string errorMessage;
        if (GameConfigVO.instance.enableInApps)
        {
            errorMessage = "ID_OUTOFCOINS_BUY_MORE";
        }
        else
        {
            errorMessage = "ID_OUTOFCOINS_BUY_MORE_NOIAP";
        }
        MessageBoxScreen msgBox = CongaUIController.instance.showMessageBox("ERROR", "Not enough coins", false, "swf/ui/store_screen.swf:OutOfCoinsScreen", errorMessage);
        return msgBox;
    }

    /// <summary>
    /// Clears the level's last stats, when progress exists for it, before loading starts. The load
    /// itself waits for the loading screen's completion callback. That callback starts the
    /// performance monitor's load timing, then passes either the custom info or levelInfo to
    /// loadLevel.
    /// </summary>
    public void playMapLevel(MapLevelInfoVO levelInfo, CustomMapLevelInfoVO customLevelInfo = null)
    {
        PlayerProgressVO playerProgress = GameConfigComponent.instance.playerProgress;
        LevelProgressVO progress = playerProgress.getLevelProgressForLevelId(levelInfo.uniqueLevelId);
        if (progress != null)
        {
            progress.LastLevelStats.resetLastStats();
        }

        // show level loading
        LoadingScreenComponent.instance.showLevelLoading().OnComplete(delegate
                                                                      {
            GamePerformanceMonitorBehaviour.instance.beginLevelLoad(levelInfo.unityLevelName);
            if (customLevelInfo != null)
            {
                // Links the custom info back to its base level, so the loaded level receives both
                // in one object.
                customLevelInfo.mapLevelInfo = levelInfo;
                CoreApplication.instance.loadLevel(levelInfo.unityLevelName, customLevelInfo);
            }
            else
            {
                CoreApplication.instance.loadLevel(levelInfo.unityLevelName, levelInfo);
            }
        });
    }

    /// <summary>
    /// Each pass removes index i and steps i back, so index 0 is removed every time and all modals
    /// close from bottom to top. Passing null leaves no active screen once the current one is
    /// closed.
    /// </summary>
    public void setActiveScreen(CongaUIScreen screen)
    {
        for (int i = 0; i < this.modalStack.Count; ++i)
        {
            CongaUIScreen modalScreen = this.modalStack[i];
            modalScreen.close();
            this.modalStack.RemoveAt(i);
            --i;
        }

        if (this.activeScreen != null)
        {
            this.activeScreen.close();
        }
        this.activeScreen = screen;
        if (this.activeScreen != null)
        {
            this.activeScreen.activate();
        }
    }

    /// <summary>
    /// With allowStack false every open modal is closed and removed; with true, only entries equal
    /// to screen are. The screen is then pushed on top and activated. Re-showing an open screen
    /// closes it first, so activate, which returns early for an active screen, runs onActive again.
    /// Null with allowStack false just empties the stack.
    /// </summary>
    public void addModalScreen(CongaUIScreen screen, bool allowStack = false)
    {
        for (int i = 0; i < this.modalStack.Count; ++i)
        {
            CongaUIScreen modalScreen = this.modalStack[i];
            if (modalScreen == screen || false == allowStack)
            {
                modalScreen.close();
                this.modalStack.RemoveAt(i);
                --i;
            }
        }

        if (screen != null)
        {
            this.modalStack.Add(screen);
            screen.activate();
        }
    }


    /// <summary>
    /// Removes only the first matching entry; a screen that is not on the stack is not closed.
    /// </summary>
    public void closeModalScreen(CongaUIScreen screen)
    {
        for (int i = 0; i < this.modalStack.Count; ++i)
        {
            CongaUIScreen modalScreen = this.modalStack[i];
            if (modalScreen == screen)
            {
                modalScreen.close();
                this.modalStack.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Unlike addModalScreen, this leaves other modals open. Only an existing entry for the same
    /// screen is closed and removed, then the screen is pushed so it becomes the top modal.
    /// </summary>
    public void addModalScreen2(CongaUIScreen screen)
    {
        for (int i = 0; i < this.modalStack.Count; ++i)
        {
            CongaUIScreen modalScreen = this.modalStack[i];
            if (modalScreen == screen)
            {
                modalScreen.close();
                this.modalStack.RemoveAt(i);
                break;
            }
        }

        if (screen != null)
        {
            this.modalStack.Add(screen);
            screen.activate();
        }
    }

    /// <summary>
    /// An inactive screen is never top. With an empty stack, any active screen counts as top, so
    /// the full screen handles input when no modal is open. Otherwise only the last stack entry
    /// does.
    /// </summary>
    public bool isTopModal(CongaUIScreen screen)
    {
        if (!screen.screenActive)
        {
            return false;
        }

        if (this.modalStack.Count > 0)
        {
            return (this.modalStack[this.modalStack.Count - 1] == screen);
        }
        return true;
    }

    /// <summary>
    /// Null is ignored. A url starting with "ID_" is a localization key, translated with buildName
    /// and appVersion parameters. The result is logged, recorded in analytics and opened with
    /// Application.OpenURL.
    /// </summary>
    public void openExternalUrl(string url)
    {
        if (url == null)
        {
            return;
        }
        if (url.StartsWith("ID_"))
        {
            url = Localization.t(url, CoreApplication.Hash("buildName", BuildInfoBehaviour.buildName, "appVersion", BuildInfoBehaviour.buildVersion));
        }
        Debug.Log("open url='" + url + "'");
        pumpkin.analytics.Analytics.track(GameConstants.TRACK_OPEN_EXT_URL, CoreApplication.Hash("url", url));
        Application.OpenURL(url);
    }

    /// <summary>
    /// Only records an analytics event with the url; nothing is opened here.
    /// </summary>
    public void openInternallUrl(string url)
    {
        if (url == null)
        {
            return;
        }

        pumpkin.analytics.Analytics.track(GameConstants.TRACK_OPEN_INT_URL, CoreApplication.Hash("url", url));
    }

    /// <summary>
    /// Uses the same lazy creation and screen swap as backToMenu.
    /// </summary>
    public void showZnakeMenu()
    {
        if (!this.znakeMenu)
        {
            this.znakeMenu = base.gameObject.AddComponent<ZnakeMenuScreen>();
        }
        this.setActiveScreen(this.znakeMenu);
    }
}
