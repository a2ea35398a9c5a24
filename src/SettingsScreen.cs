/*
 * Builds a modal settings panel on the overlay camera stage and keeps its rows in step with
 * GameConfigVO.instance. Awake registers the widget classes, preloads the shared SWFs, finds the
 * layout clips and sets up a vertical scroll container sized to a hidden placeholder.
 * addDefaultItems fills that container once with headers, buttons, sliders and toggles, and most
 * sliders and toggles are handed the config object plus a field name. onActive slides the panel up
 * and the lid away, then refreshes the rows. onClose reverses both tweens, then saves the config
 * and applies its renderer, audio and fullscreen settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.ui;
using pumpkin.swf;
using pumpkin.tweener;
using pumpkin.core.text;
using pumpkin.geom;
using pumpkin.analytics;

public class SettingsScreen : CongaUIScreen
{
    /// <summary>
    /// When set, onBack calls this instead of CongaUIController.closeModalScreen, so the owner of
    /// the screen decides how it is dismissed.
    /// </summary>
    public Action<CongaUIScreen> onCloseEvent;

    public Action<StoreItemEntryVO> onBuyEvent; 

    MovieClip back_btn;

    MovieClip clip;

    public List<StoreItemRow> itemRows = new List<StoreItemRow>();

    /// <summary>
    /// The scrollable list of rows: addDefaultItems hands it every widget through setRows, and
    /// onActive and onResetSettings call refresh on it.
    /// </summary>
    public DragableWidgetContainer container;

    Widget contentWidget;

    MovieClip lid;
    /// <summary>
    /// Filled in Awake from the lid's layout position; onActive tweens the lid off to the right and
    /// onClose tweens it back to this x.
    /// </summary>
    Vector2 lidStartPos = new Vector2();

    MovieClip edgefade_0;

    MovieClip edgefade_1;

    MovieClip settingsContent;

    void Awake()
    {
        // These registrations and preloads run first, ahead of constructing any clip in this
        // class.
        MovieClipPlayer.registerGlobalLinkage("SoundControlsContainer", typeof(SoundControlsContainer));
        MovieClipPlayer.registerGlobalLinkage(typeof(BtnToggle));
        MovieClipPlayer.registerGlobalLinkage(typeof(BtnSlider));
        MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
        MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);

        // Main 
        this.screen = new MovieClip(GameConstants.SETTINGS_MC);
        // Hidden until onActive shows it; onClose hides it again only when its slide-out tween
        // completes.
        this.screen.visible = false;
        MovieClipOverlayCameraBehaviour.instance.stage.addChild(this.screen);
        this.inner = this.screen.getChildByName<MovieClip>("inner");
        this.mcl = this.screen.movieClipLayout;
        this.back_btn = this.inner.getChildByName<MovieClip>("back_btn");
        ScreenUtils.createButtonWithLabel(this.back_btn, "X", onBack);
        this.clip = this.inner.getChildByName<MovieClip>("clip");
        // The clip is a placeholder: its bounds in inner's coordinates become the scroll
        // container's rect below, and it stays hidden.
        this.clip.visible = false;
        this.lid = this.inner.getChildByName<MovieClip>("lid");

        // Create the widget container
        this.container = new DragableWidgetContainer();
        this.container.scrollDir = DragableWidgetContainer.ScrollDir.Vertial;
        // The rect must be taken from inner's space because the container is added as a child of
        // inner on the next line.
        this.container.rect = this.clip.getBounds(this.inner).rect;
        this.inner.addChild(this.container);

        // Create a main root widgets to store the content / rows
        this.contentWidget = new Widget();
        this.container.content = this.contentWidget;

        this.edgefade_0 = this.inner.getChildByName<MovieClip>("edgefade_0");
        this.edgefade_1 = this.inner.getChildByName<MovieClip>("edgefade_1");
        // Both fades go to the top index, so they draw over the container added above; turning off
        // their mouse input lets clicks reach the rows underneath.
        this.inner.setChildIndex(this.edgefade_0, this.inner.numChildren - 1);
        this.inner.setChildIndex(this.edgefade_1, this.inner.numChildren - 1);
        this.edgefade_0.mouseEnabled = false;
        this.edgefade_1.mouseEnabled = false;

        // Lid
        this.lidStartPos.Set(this.lid.x, this.lid.y);
        // Moved to the top last, so the lid sits above the edge fades as well as the container.
        this.inner.setChildIndex(this.lid, this.inner.numChildren - 1);
    }

    void onResetGame(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        // Progress is reset only after two confirmations in a row; cancelling at either box leaves
        // everything untouched.
        var msgBox = CongaUIController.instance.showMessageOkCancelBox("RESET GAME?", "Reset the game and lose your current progress!");
        msgBox.onConfirmEvent = (CongaUIScreen obj1) =>
        {
            var msgBox2 = CongaUIController.instance.showMessageOkCancelBox("REALLY RESET GAME?", "ALL PROGRESS AND ALL ITEMS WILL BE LOST!");
            msgBox2.onConfirmEvent = (CongaUIScreen obj2) =>
            {
                // Defaults are written to prefs before the menu level loads, so the reset survives
                // the scene change.
                GameConfigComponent.instance.playerProgress.resetDefault();
                GameConfigComponent.instance.playerProgress.saveToPrefs();
                CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, new MenuOptionsVO("map"));

                // The true argument also clears achievements; RequestCurrentStats then asks Steam
                // for the fresh values.
                Steamworks.SteamUserStats.ResetAllStats(true);
                Steamworks.SteamUserStats.RequestCurrentStats();
            };
        };
    }

    void onResetSettings(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        var msgBox = CongaUIController.instance.showMessageOkCancelBox("RESET SETTINGS?", "Reset all game settings!");
        msgBox.onConfirmEvent = (CongaUIScreen obj1) =>
        {
            Debug.Log("RESET TO DEFAULTS");
            // Refreshing the container after the reset lets the visible rows pick up the restored
            // config values.
            GameConfigVO.instance.reset();
            container.refresh();
        };
    }

    void onGameWebsite(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        CongaUIController.instance.openExternalUrl("ID_GAME_WEBSITE_URL");
    }

    void onSupportWebsite(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        CongaUIController.instance.openExternalUrl("ID_GAME_SUPPORT_WEBSITE_URL");
    }

    void onCheckUpdate(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
    }

    void onPumpkinWebSite(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        CongaUIController.instance.openExternalUrl("ID_PUMPKIN_WEBSITE_URL");
    }

    void onUniswfWebsite(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        CongaUIController.instance.openExternalUrl("ID_UNISWF_URL");
    }

    void onPromoCode(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        var screen = CongaUIController.instance.showPromoCodeScreen();
        screen.onConfirmEvent = (CongaUIScreen obj1) =>
        {
        };
    }

    void onReportBug(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        // Only the bounce animation runs when there is no PumpkinSocial instance.
        if (PumpkinSocial.instance == null)
            return;
        // The same hash, with the UUID under "id", feeds all three localized strings, so any of
        // them may include it.
        var args = Tweener.Hash(
            "id", UUID.uuid
        );
        PumpkinSocial.instance.composeEmail(
            Localization.t("ID_SETTINGS_FEEDBACK_TOEMAIL", args),
            Localization.t("ID_SETTINGS_FEEDBACK_SUBJECT", args),
            Localization.t("ID_SETTINGS_FEEDBACK_BODY", args),
            null, null
        );
    }

    /// <summary>
    /// The screen is which becomes visible
    /// </summary>
    public override void onActive()
    {
        // Shows the screen with a 0.7 second fade and moves it to the top of its parent so it
        // draws above sibling screens.
        this.localFadeIn(null, 0.7f, false);
        this.screen.parent.setChildIndex(this.screen, this.screen.parent.numChildren - 1);
        this.screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));

        Tweener.removeTweens(this.inner);
        Tweener.addTween(this.inner, Tweener.Hash("y", this.inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0)).OnComplete(delegate() {
        });

        // Alpha is restored because onClose fades inner to 0.
        this.inner.alpha = 1;
        // For example, with Screen.height 1080 and a layout screen height of 768, inner starts at
        // y 1848 and rises back to its resting y.
        this.inner.y = Screen.height + this.mcl.localScreenSize.y;
        this.screen.visible = true;
        // Sends the lid off the right edge with a 25 degree tilt; on a 1920 wide screen it ends at
        // x 2670.
        Tweener.addTween(this.lid, Tweener.Hash("x", Screen.width + 750, "rotation", 25, "transition", Tweener.TransitionType.easeInQuad));
        
        initDefaultInteraction();

        Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash(
            "name", "SettingsScreen"
        ));

        container.refresh();
    }

    /// <summary>
    /// The current screen will be closing
    /// </summary>
    public override void onClose()
    {
        this.localFadeOut();
        // The lid is brought back to the top so it covers the content as it slides home.
        this.inner.setChildIndex(this.lid, this.inner.numChildren - 1);
        Tweener.addTween(this.lid, Tweener.Hash("x", lidStartPos.x, "rotation", 0, "transition", Tweener.TransitionType.easeInQuad));

        // Cancels the slide-in tween if it is still running, so the two tweens do not fight over y
        // and alpha.
        Tweener.removeTweens(this.inner);
        Tweener.addTween(this.inner, Tweener.Hash("y", Screen.height + 10, "alpha", 0, "time", 0.5f, "transition", Tweener.TransitionType.easeOutBack, "delay", 0)).OnComplete(
            delegate()
            {
                // Hidden only once the slide-out finishes, so the panel stays on stage during the
                // animation.
                this.screen.visible = false;
            }
        );

        // Save the config
        GameConfigVO.instance.saveToPrefs();
        GameConfigVO.instance.applyRendererQuality();
        GameConfigVO.instance.applyAudioSettings();
        GameConfigVO.instance.applyStandaloneFullscreen();
    }

    private void onBack(pumpkin.events.CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);

        if (this.onCloseEvent != null)
        {
            // The back sound plays after either branch, because it comes after the if and else.
            this.onCloseEvent(this);
        }
        else
        {
            CongaUIController.instance.closeModalScreen(this);
        }
        
        GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
    }

    /// <summary>
    /// Builds every row in display order into one list and passes it to the container once at the
    /// end. The header, button, slider and toggle variables are reused, and each new widget is
    /// added before the variable is reassigned.
    /// </summary>
    public void addDefaultItems()
    {
        GameConfigVO gameConfig = GameConfigVO.instance;
        GameConfigLimitsVO limits = gameConfig.limits;

        BtnHeader header = null;
        BtnSlider slider = null;
        BtnToggle toggle = null;
        BtnSingle button = null;
        List<IWidget> widgets = new List<IWidget>();

        // Sound header
        header = new BtnHeader(GameConstants.SETTINGS_HEADER_MC);
        header.setText("txt", "ID_SETTINGS_TITLE_SOUND_SETTINGS");
        widgets.Add(header);
        widgets.Add(new BtnHeader(GameConstants.SETTINGS_SOUND_MC));
        
        // Support header
        header = new BtnHeader(GameConstants.SETTINGS_HEADER_MC);
        header.setText("txt", "SUPPORT");
        widgets.Add(header);

        // Bug Report
        if (gameConfig.enableSettingsBugReport && PumpkinSocial.instance != null && PumpkinSocial.instance.isEmailComposeAvailable) {
            button = new BtnSingle("swf/ui/settings_screen.swf:BtnSingle");
            button.label = "ID_SETTINGS_BTN_BUG_REPORT";
            button.addEventListener(MouseEvent.CLICK, onReportBug, false);
            widgets.Add(button);
        }

        button = new BtnSingle("swf/ui/settings_screen.swf:BtnSingle");
        button.label = "ID_SETTINGS_BTN_GAME_WEBSITE";
        button.addEventListener(MouseEvent.CLICK, onGameWebsite, false);
        widgets.Add(button);

        button = new BtnSingle("swf/ui/settings_screen.swf:BtnSingle");
        button.label = "ID_SETTINGS_BTN_SUPPORT_SITE";
        button.addEventListener(MouseEvent.CLICK, onSupportWebsite, false);
        widgets.Add(button);

        button = new BtnSingle("swf/ui/settings_screen.swf:BtnSingle");
        button.label = "PROMO CODE";
        button.addEventListener(MouseEvent.CLICK, onPromoCode, false);
        widgets.Add(button);

        // Credits
        header = new BtnHeader(GameConstants.SETTINGS_HEADER_MC);
        header.setText("txt", "ID_SETTINGS_TITLE_CREDITS");
        widgets.Add(header);

        button = new BtnSingle("swf/ui/settings_screen.swf:BtnSingle");
        button.label = "ID_SETTINGS_BTN_CREDITS";
        button.addEventListener(MouseEvent.CLICK, onShowCredits, false);
        widgets.Add(button);

        // Technical stuff
        header = new BtnHeader(GameConstants.SETTINGS_HEADER_MC);
        header.setText("txt", "ID_SETTINGS_TITLE_TECHSTUFF");
        widgets.Add(header);

        header = new BtnHeader("swf/ui/settings_screen.swf:TxtRow");
        header.setText("txt", "ID_SETTINGS_TITLE_CREATEDWITHUNISWF");
        widgets.Add(header);

        button = new BtnSingle("swf/ui/settings_screen.swf:BtnSingle");
        button.label = "ID_SETTINGS_BTN_UNISWF_DOT_COM";
        button.addEventListener(MouseEvent.CLICK, onUniswfWebsite, false);
        widgets.Add(button);

        // Advanced
        header = new BtnHeader(GameConstants.SETTINGS_HEADER_MC);
        header.setText("txt", "ID_SETTINGS_TITLE_ADVANCED");
        widgets.Add(header);

        // The version row is a localized template filled with the build version and build id.
        string versions = Localization.t("ID_SETTINGS_TITLE_VERSIONINFO", Tweener.Hash(
            "buildVersion", BuildInfoBehaviour.buildVersion,
            "buildId", BuildInfoBehaviour.getBuildInfo().buildId
            ));
        header = new BtnHeader("swf/ui/settings_screen.swf:TxtRow");
        header.setText("txt", versions);
        widgets.Add(header);

        // The Unity object test treats a missing or destroyed component as false, so the data
        // version row is added only when the component exists and reports a non-empty manifest
        // version.
        if (ManifestDownloaderComponent.instance && !string.IsNullOrEmpty(ManifestDownloaderComponent.instance.currentManifestVersion))
        {
            header = new BtnHeader("swf/ui/settings_screen.swf:TxtRow");
            string version = Localization.t("ID_SETTINGS_TITLE_DATAVERSION", Tweener.Hash(
                "currentManifestVersion", ManifestDownloaderComponent.instance.currentManifestVersion
                ));
            header.setText("txt", version);
            widgets.Add(header);
        }

        slider = new BtnSlider(GameConstants.SETTINGS_SLIDER_MC);
        slider.label = "ID_SETTINGS_TITLE_QUALITY";
        // Quality runs from 0 to 5, while the two fps sliders below take their range from the
        // config limits.
        slider.setValueObject(GameConfigVO.instance, "qualitySetting", 0, 5);
        widgets.Add(slider);

        slider = new BtnSlider(GameConstants.SETTINGS_SLIDER_MC);
        slider.label = "ID_SETTINGS_TITLE_GAMEFPS";
        slider.setValueObject(GameConfigVO.instance, "gameTargetFps", limits.minFps, limits.maxFps);
        widgets.Add(slider);

        slider = new BtnSlider(GameConstants.SETTINGS_SLIDER_MC);
        slider.label = "ID_SETTINGS_TITLE_HUDFPS";
        slider.setValueObject(GameConfigVO.instance, "gameTargetOverlayCamFps", limits.minFps, limits.maxFps);
        widgets.Add(slider);

        button = new BtnSingle("swf/ui/settings_screen.swf:BtnSingle");
        button.label = "ID_SETTINGS_BTN_RESET_SETTINGS";
        button.addEventListener(MouseEvent.CLICK, onResetSettings, false);
        widgets.Add(button);

        button = new BtnSingle("swf/ui/settings_screen.swf:BtnSingle");
        button.label = "ID_SETTINGS_BTN_RESET_PROGRESS";
        button.addEventListener(MouseEvent.CLICK, onResetGame, false);
        widgets.Add(button);

        toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
        toggle.label = "ID_SETTINGS_BTN_CAMERA_BLOOM";
        toggle.setValueObject(GameConfigVO.instance, "cameraBloomEnabled");
        widgets.Add(toggle);



        header = new BtnHeader(GameConstants.SETTINGS_HEADER_MC);
        header.setText("txt", "SCREEN RESOLUTION");
        widgets.Add(header);

        slider = new BtnSlider(GameConstants.SETTINGS_SLIDER_MC);
        slider.label = "Resolution";
        // Value -1 is labelled Default, and each index from 0 maps to the matching entry of
        // Screen.resolutions as "widthxheight". With three resolutions the slider covers -1 to 2;
        // with none its range is just -1 to -1, so only Default shows.
        slider.intLabels = new Dictionary<int, string>();
        slider.intLabels[-1] = "Default";
        slider.autoFitLabelText = true;
        for (int i = 0; i < Screen.resolutions.Length; i++) {
            Resolution reso = Screen.resolutions[i];

            slider.intLabels[i] = "" + reso.width + "x" + reso.height;
        }
        slider.setValueObject(GameConfigVO.instance, "userOverrideResolutionId", -1, (Screen.resolutions.Length - 1));
        widgets.Add(slider);

        toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
        toggle.label = "Full screen";
        toggle.setValueObject(GameConfigVO.instance, "desktopIsFullscreen");
        widgets.Add(toggle);

        // Developer-only rows, shown only when this config flag is set.
        if (gameConfig.enableDeveloerAdvancedOptions){
            slider = new BtnSlider(GameConstants.SETTINGS_SLIDER_MC);
            slider.label = "maxGibs";
            // A limit of zero or less falls back to 128, so maxGibs 0 gives a range of 0 to 128
            // and maxGibs 64 gives 0 to 64.
            slider.setValueObject(GameConfigVO.instance, "maxGibs", 0, (limits.maxGibs <= 0) ? 128 : limits.maxGibs);
            widgets.Add(slider);

            slider = new BtnSlider(GameConstants.SETTINGS_SLIDER_MC);
            slider.label = "maxCivBloodDecals";
            slider.setValueObject(GameConfigVO.instance, "maxCivBloodDecals", 0, (limits.maxCivBloodDecals <= 0) ? 128 : limits.maxCivBloodDecals);
            widgets.Add(slider);

            slider = new BtnSlider(GameConstants.SETTINGS_SLIDER_MC);
            slider.label = "gestureScaling";
            // Unlike the integer sliders, this range is 0.1 to 10 and passes an extra true
            // argument.
            slider.setValueObject(GameConfigVO.instance, "gestureScaling", 0.1f, 10f, true);
            widgets.Add(slider);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "Map Vignette";
            toggle.setValueObject(GameConfigVO.instance, "enableMapVignette");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "Speech bubbles";
            toggle.setValueObject(GameConfigVO.instance, "enableProgressSpeechBubbleHints");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "Store Hide Map";
            toggle.setValueObject(GameConfigVO.instance, "hideStoreMapBg");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "Dynamic load sounds";
            toggle.setValueObject(GameConfigVO.instance, "gameSoundDynamicLoad");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "enableHUD";
            toggle.setValueObject(GameConfigVO.instance, "enableHUD");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "enablePickups";
            toggle.setValueObject(GameConfigVO.instance, "enablePickups");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "enableBloodExplode";
            toggle.setValueObject(GameConfigVO.instance, "enableBloodExplode");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "enableCivRayTest";
            toggle.setValueObject(GameConfigVO.instance, "enableCivRayTest");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "enableMissionHudProgress";
            toggle.setValueObject(GameConfigVO.instance, "enableMissionHudProgress");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "animYieldPerZombie";
            toggle.setValueObject(GameConfigVO.instance, "animYieldPerZombie");
            widgets.Add(toggle);

            toggle = new BtnToggle(GameConstants.SETTINGS_TOGGLE_MC);
            toggle.label = "enableGibPhysics";
            toggle.setValueObject(GameConfigVO.instance, "enableGibPhysics");
            widgets.Add(toggle);
        }

        // Rows appear in exactly the order they were added to the list.
        container.setRows(widgets);
    }

    public void onShowCredits(CEvent e)
    {
        // The credits level loads only after the loading screen's show tween completes, so the
        // loading screen covers the switch.
        LoadingScreenComponent.instance.showLevelLoading().OnComplete(delegate()
        {
            CoreApplication.instance.loadLevel(GameConstants.CREDITS_LEVEL, null);
        });
    }
}
