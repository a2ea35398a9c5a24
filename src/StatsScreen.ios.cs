/*
 * Builds a modal stats screen from SWF clips and fills a vertically scrolling list with per-level
 * statistics. Awake builds the display tree, wires the buttons and calls addDefaultItems, which
 * creates one row per stat key and tags each row with that key in userData. setLevelInfo then
 * stores the level, sets which buttons are visible and calls onRefresh, which fills every row's
 * text from the level's last stats through localization. onActive and onClose animate the panel,
 * title and lid in and out, and the modal is closed only when the closing tween completes.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.ui;
using pumpkin.core;
using pumpkin.core.text;
using pumpkin.swf;
using System.Collections.Generic;
using UnityEngine;
using System;

public class StatsScreen : CongaUIScreen {

    /// <summary>
    /// When set, onBack hands closing to this callback instead of closing the modal directly.
    /// </summary>
    public Action<CongaUIScreen> onCloseEvent;

    private MovieClip back_btn;
    private MovieClip clip;

    public DragableWidgetContainer container;
    /// <summary>
    /// Generated rows, in display order; each row's userData holds the string key that onRefresh
    /// reads.
    /// </summary>
    public List<MovieClip> itemRows = new List<MovieClip>();
    private Widget contentWidget;
    private MovieClip lid;
    /// <summary>
    /// Lid position captured in Awake, so onClose can slide the lid back to the same x.
    /// </summary>
    private Vector2 lidStartPos;
    private MovieClip edgefade_0;
    private MovieClip edgefade_1;
    private MovieClip settingsContent;

    public StatsScreen()
    {
    }

    /// <summary>
    /// Set only by setLevelInfo; onRefresh reads its uniqueLevelId and displayName, so setLevelInfo
    /// must run before any refresh.
    /// </summary>
    private MapLevelInfoVO m_LevelInfo;
    private MovieClip btn_skirmish;
    private MovieClip btn_campaign;
    private MovieClip title_mc;
    private MovieClip fb_btn;
    private MovieClip tw_btn;
    private MovieClip levelHeader;

    private void Awake() {
        
        MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
        MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);

        screen = new MovieClip(GameConstants.STATS_SCREEN_MC);
        // Kept hidden until onActive has placed the panel at its off-screen start position.
        screen.visible = false;
        MovieClipOverlayCameraBehaviour.instance.stage.addChild(screen);
        
        inner = screen.getChildByName<MovieClip>("inner");
        
        mcl = screen.movieClipLayout;

        back_btn = inner.getChildByName<MovieClip>("back_btn");
        ScreenUtils.createButtonWithLabel(back_btn, "X", onBack);

        clip = inner.getChildByName<MovieClip>("clip");
        // Placeholder whose bounds in inner's coordinates give the scroll container its rect; it
        // is hidden so only its size is used.
        clip.visible = false;

        lid = inner.getChildByName<MovieClip>("lid");

        container = new DragableWidgetContainer();
        container.scrollDir = DragableWidgetContainer.ScrollDir.Vertial;

        container.rect = clip.getBounds(inner).rect;
        inner.addChild(container);
        
        contentWidget = new Widget();
        container.content = contentWidget;

        edgefade_0 = inner.getChildByName<MovieClip>("edgefade_0");
        edgefade_1 = inner.getChildByName<MovieClip>("edgefade_1");
        
        // Raised after the container was added, so the fades draw over the scrolling rows; with
        // mouse input off they do not take drags meant for the container.
        inner.setChildIndex(edgefade_0, inner.numChildren - 1);
        inner.setChildIndex(edgefade_1, inner.numChildren - 1);
        edgefade_0.mouseEnabled = false;
        edgefade_1.mouseEnabled = false;

        btn_skirmish = inner.getChildByName<MovieClip>("btn_skirmish");
        btn_campaign = inner.getChildByName<MovieClip>("btn_campaign");

        title_mc = inner.getChildByName<MovieClip>("title_mc");
        
        fb_btn = inner.getChildByName<MovieClip>("fb_btn");
        tw_btn = inner.getChildByName<MovieClip>("tw_btn");

        // Recorded before the lid moves; the lid is then raised above everything, fades included.
        lidStartPos.Set(lid.x, lid.y);
        inner.setChildIndex(lid, inner.numChildren -1);
        
        ScreenUtils.createButton(fb_btn, onFacebookShareLevel);
        ScreenUtils.createButton(tw_btn, onTwitterShareLevel);

        ScreenUtils.createButton (btn_skirmish, onSkirmish);
        ScreenUtils.createButton (btn_campaign, onCampaign);

        // Builds the rows once; their text stays unset until onRefresh runs.
        addDefaultItems();
    }

    public override void onActive() {

        localFadeIn(null, .7f);

        // Brings the whole screen in front of its siblings in the stage.
        screen.parent.setChildIndex(screen, screen.parent.numChildren -1);

        screen.dispatchEvent(new CEvent(LayoutGUIEvent.LAYOUT_GUI));

        Tweener.removeTweens(title_mc);
        // Each tween is added with its end values first; the start values are set on the following
        // lines, so the title drops from -(Screen.height + 250) to its layout source y and fades
        // in after a 0.5s delay.
        Tweener.addTween(title_mc, Tweener.Hash("y", MovieClipLayoutUtils.getSrcY(title_mc), "alpha", 1, "time", .75f, "transition", Tweener.TransitionType.easeOutCube, "delay", .5f));
        title_mc.alpha = 0;

        title_mc.y = -(Screen.height + 250);

        GameButtonTweens.levelInfoButtonRightTween (btn_skirmish, 1);
        GameButtonTweens.levelInfoButtonRightTween (btn_campaign, 2);

        Tweener.removeTweens(inner);
        // The end y is inner's current y, read before the panel is pushed below the screen to
        // Screen.height + localScreenSize.y, so the panel slides up into place.
        Tweener.addTween(inner, Tweener.Hash("y", inner.y, "alpha", 1, "time", .75f, "transition", Tweener.TransitionType.easeOutCube, "delay", 0))
            .OnComplete(delegate() {
        });

        inner.alpha = 1;
        inner.y = Screen.height + mcl.localScreenSize.y;
        screen.visible = true;

        // Slides the lid right to Screen.width + 750 while rotating it 25 degrees, uncovering the
        // panel.
        Tweener.addTween(lid, Tweener.Hash("x", Screen.width + 750, "rotation", 25, "transition", Tweener.TransitionType.linear));

        initDefaultInteraction ();

        pumpkin.analytics.Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash(new object[]{ "name", "SettingsScreen" }));        
    }

    public override void onClose() {

        // The lid is raised again and returned to its recorded x with rotation 0 while the panel
        // slides down and fades out.
        localFadeOut();

        inner.setChildIndex(lid, inner.numChildren -1);
        Tweener.addTween(lid, Tweener.Hash("x", lidStartPos.x, "rotation", 0, "transition", Tweener.TransitionType.linear));

        Tweener.removeTweens(inner);
        Tweener.addTween(inner, Tweener.Hash("y", Screen.height + mcl.localScreenSize.y, "alpha", 0, "time", .5f, "transition", Tweener.TransitionType.easeOutCube, "delay", 0))
            .OnComplete(delegate() {
                // Hiding and closing wait for the slide-out tween, so the screen stays visible
                // while it animates away.
                screen.visible = false;
                CongaUIController.instance.closeModalScreen(this);
        });
    }        

    /// <summary>
    /// Plays the bounce and the back sound whether the callback or the default close handles the
    /// exit.
    /// </summary>
    private void onBack(CEvent e) {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        if(onCloseEvent != null) {
            onCloseEvent(this);
        } else {
            CongaUIController.instance.closeModalScreen(this);
        }
        GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);    
    }

    /// <summary>
    /// The social buttons give only bounce and sound feedback here.
    /// </summary>
    private void onFacebookShareLevel(CEvent e) {  
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_FB_BTN_CLICK1);            
    }
    private void onTwitterShareLevel(CEvent e) {  
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);            
    }
    
    private void onCampaign(CEvent e) {
        ButtonUtils.bounceAnim (e.currentTarget as DisplayObject);
        LevelInfoScreen levelInfo = CongaUIController.instance.showLevelInfoScreen(m_LevelInfo);
        GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);            
    }        

    private void onSkirmish(CEvent e)
    {
        ButtonUtils.bounceAnim (e.currentTarget as DisplayObject);
        // The skirmish screen is shown first and then given the stored level.
        LevelSkirmishScreen levelScreen = CongaUIController.instance.showLevelSkirmishScreen ();
        levelScreen.setLevelInfo (m_LevelInfo);
        GameSoundManager.instance.playSfx(SfxConstants.SFX_SOCIAL_TW_BTN_CLICK1);          
    }
        
    public void addDefaultItems() {

        for(int i = 0; i < itemRows.Count; i++) {
            inner.removeChild(itemRows[i]);
        }   
        // Clearing the list before rebuilding stops rows from collecting in itemRows when this
        // method is called again.
        itemRows.Clear();
        // The level header is created once and reused; its height is where the running row offset
        // starts, so the first stat row sits below it.
        if(levelHeader == null) {
            levelHeader = new MovieClip(GameConstants.STATS_LEVEL_HEADER_MC);
            contentWidget.addChild(levelHeader);
        }        
        MovieClip hit = levelHeader.getChildByName<MovieClip>("hit");
        hit.alpha = 0;

        var txt = levelHeader.getChildByName<BitmapTextField>("txt");
        txt.pixelSnapping = BitmapTextField.PixelSnapping.Never;
        
        float totalHeight = levelHeader.height;        
        // Plain entries are stat attribute names, read later from LastLevelStats and used in the
        // localization key "ID_LEVELINFO_" + name. Entries starting "HEADER:" become sub-header
        // rows whose text is the localization key after the colon.
        string[] vars = new string[]{
            "maxLength",
            "civiliansCollected",            
            "pickupsCollectedTotal",
            "gibsCollected",
            "totalMinesDisarmed",
            "totalLevelTime",
            "totalX2Combos",
            "totalX3Combos",
            "totalX4Combos",
            "HEADER:ID_STATSHEADER_LASTLEVEL",
            "lastLevelTime",
            "lastLevelRetries",
            "lastX2Combos",
            "lastX3Combos",
            "lastX4Combos",
            "lastMinesDisarmed"
            };
        // Rows stack downward: each row's y is the running total, which then grows by that row's
        // height. For example, with a 40-high header and 30-high rows, the first row sits at y=40
        // and the second at y=70.
        for(int i = 0; i < vars.Length; i++) {
            // Header keys use the header clip, while the rest use the stat row clip; both hide
            // their hit area and turn off pixel snapping on the text.
            if(vars[i].StartsWith("HEADER:")) {
                var row = new MovieClip(GameConstants.STATS_LEVEL_HEADER_MC);
                contentWidget.addChild(row);
                row.userData = vars[i];
                row.y = totalHeight;
                totalHeight += row.height;

                hit = row.getChildByName<MovieClip>("hit");
                hit.alpha = 0;
                txt = row.getChildByName<BitmapTextField>("txt");
                txt.pixelSnapping = BitmapTextField.PixelSnapping.Never;
                itemRows.Add(row);
            } else {
                var row = new MovieClip(GameConstants.STATS_STAT_ROW1_MC);
                contentWidget.addChild(row);
                row.userData = vars[i];
                row.y = totalHeight;
                totalHeight += row.height;

                hit = row.getChildByName<MovieClip>("hit");
                hit.alpha = 0;
                txt = row.getChildByName<BitmapTextField>("txt");
                txt.pixelSnapping = BitmapTextField.PixelSnapping.Never;
                itemRows.Add(row);
            }
        }
    }

    public void onRefresh() { 

        var playerProgress = GameConfigComponent.instance.playerProgress;       
        var levelProgress = playerProgress.getLevelProgressForLevelId (m_LevelInfo.uniqueLevelId, true);

        // The level header shows the level's display name, fitted with the same offset and padding
        // as every row.
        TextField txt = levelHeader.getChildByName<TextField>("txt");
        txt.text = m_LevelInfo.displayName;
        ButtonUtils.autoFitTextField(txt, txtOffset: new Vector2(0, -6), scalePadding: 0.1f);

        MovieClip mc;
        for(int i = 0; i < itemRows.Count; i++) {
            mc = itemRows[i];
            // Rows without a string key are skipped rather than filled.
            if(!(mc.userData is string)) {
                continue;
            }            
            var data = mc.userData as string;
            if(data.StartsWith("HEADER:")) {
                // For "HEADER:ID_STATSHEADER_LASTLEVEL" the split gives splits[1] =
                // "ID_STATSHEADER_LASTLEVEL", which is localized directly.
                var splits = data.Split(':');
                TextField headerTxt = mc.getChildByName<TextField>("txt");
                headerTxt.text = Localization.t( splits[1] );
                ButtonUtils.autoFitTextField(headerTxt,
                                             txtOffset: new Vector2(0, -6),
                                             scalePadding: 0.1f);                
            } else {
                txt = mc.getChildByName<TextField>("txt");
                // For the key "maxLength" this looks up "ID_LEVELINFO_maxLength" and passes
                // LastLevelStats.getAttribute("maxLength") as its "value" parameter.
                txt.text = Localization.t("ID_LEVELINFO_" + data, Localization.Hash("value", levelProgress.LastLevelStats.getAttribute(data)));
                ButtonUtils.autoFitTextField(txt,
                                             txtOffset: new Vector2(0, -6),
                                             scalePadding: 0.1f);  
            }

        }
    }

    public void setLevelInfo(MapLevelInfoVO levelInfo ) {

        m_LevelInfo = levelInfo;

        var playerProgress = GameConfigComponent.instance.playerProgress;       
        var levelProgress = playerProgress.getLevelProgressForLevelId (m_LevelInfo.uniqueLevelId, true);

        // Both social buttons receive the current level in their parameter hash together with a
        // level-stats localization key.
        GameButtonTweens.facebookButtonRight (fb_btn, "ID_SOCIAL_LEVELSTATS_FB", CoreApplication.Hash ("levelInfo", m_LevelInfo), null, true);
        GameButtonTweens.twitterButtonRight (tw_btn, "ID_SOCIAL_LEVELSTATS_TW", CoreApplication.Hash("levelInfo", m_LevelInfo), null, true);        

        // Survival levels show only the skirmish button. Other levels show the campaign button,
        // and show skirmish only when the global skirmish-all-levels setting is on.
        if (m_LevelInfo.isSurvival) {
            btn_campaign.visible = false;
            btn_skirmish.visible = true;
        } else {
            
            btn_campaign.visible = true;
            if (GameConfigVO.instance.globalEnableSkirmishAllLevels)
            {
                Debug.Log ("stats vis ");
                btn_skirmish.visible = true;
            }
            else
            {
                btn_skirmish.visible = false;
            }
        }

        // Refreshes at the end, once m_LevelInfo is set, so every row shows the new level's
        // values.
        onRefresh ();
    }
}
