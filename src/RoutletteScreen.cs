/*
 * Runs a red-or-black roulette bet screen: the player sets a stake, picks a colour, watches the
 * wheel spin and is either paid or sent back. The result is drawn before the spin in
 * initBallDropWinLose from a configured win chance. The inner wheel is then turned so the drawn
 * slot ends up under the ball, while the timelines of main, wheel_inner and ball_container only
 * loop and stop. Frame scripts set in Start count loops and, once enough have run, let the
 * timeline reach its last frame, which calls onSpinCompleted. Coins leave playerProgress when a
 * bet is committed and come back through incCoins after the win panel is dismissed.
 */
using pumpkin.analytics;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.ui;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoutletteScreen : CongaUIScreen
{
    /// <summary>
    /// Angular width of one wheel slot in degrees; it matches 360 divided by the 37 entries of
    /// allNumbers.
    /// </summary>
    private const float SLOT_SIZE = 9.72972f;
    /// <summary>
    /// Shift, in whole slots, applied to a slot's index before it is turned into an angle, so that
    /// the chosen slot lines up with where the ball settles.
    /// </summary>
    private const int SLOT_ZERO_OFFSET = -5;
    /// <summary>
    /// Colour tables as this screen defines them: red holds the odd numbers 1 to 35 and black the
    /// even numbers 2 to 36, so 0 is in neither and counts as neither colour.
    /// </summary>
    private static int[] redNumbers = { 1, 3, 5, 7, 9, 11, 13, 15, 17, 19, 21, 23, 25, 27, 29, 31, 33, 35 };
    private static int[] blackNumbers = { 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30, 32, 34, 36 };
    /// <summary>
    /// Numbers in their order around the wheel, starting at 0; a number's index here, not its
    /// value, decides its angle.
    /// </summary>
    private static int[] allNumbers = { 0, 32, 15, 19, 4, 21, 2, 25, 17, 34, 6, 27, 13, 36, 11, 30, 8, 23, 10, 5, 24, 16, 33, 1, 20, 14, 31, 9, 22, 18, 29, 7, 28, 12, 35, 3, 26 };
    private PlayerProgressVO playerProgress;
    private MovieClip innerContainer;
    private MovieClip red_btn;
    private MovieClip black_btn;
    private TextField item_cnt;
    private MovieClip coins_container;

    /// <summary>
    /// While true, the frame-80 script keeps restarting the timelines, so the wheel idles in a loop
    /// until a colour is picked.
    /// </summary>
    public bool introSpin = true;
    /// <summary>
    /// The frame-80 loop count at which a committed spin may run on to its last frame; it is set to
    /// the current count plus 2 or 3 on each bet.
    /// </summary>
    public int targetSpinCount = 1;

    public float mainRotationBase;
    public float innerRotationBase;
    public float targetInnerRotationBase;
    /// <summary>
    /// Progress of the inner wheel's move from innerRotationBaseStart to targetInnerRotationBase;
    /// -1 means no move is pending, and the frame-80 script will not end a spin until it is -1.
    /// </summary>
    public float targetInnerRotationLerpTime;
    public float ballYOffset;

    public int currentSpinCount;

    /// <summary>
    /// Step by which the stake rises or falls, and the smallest total bet that enables the colour
    /// buttons; OnAppReady may replace it with the entry reward.
    /// </summary>
    public int minBetAmt = 100;

    private MovieClipBehaviour mcb;
    private GameObject ball;
    private MovieClip main;
    private MovieClip ball_container;
    private MovieClip wheel_inner;
    private MovieClip ballMc;
    private MovieClip btn_back;

    public bool spinning = false;
    public int targetSlotId;

    /// <summary>
    /// 0 means the player picked red and 1 means black; onSpinCompleted compares it against the
    /// landed slot.
    /// </summary>
    public int userSelectRed;

    /// <summary>
    /// Stake taken from the player's own coins, kept separately from rewardCoins, which is a stake
    /// granted by the screen that opened this one.
    /// </summary>
    public int playerCoinsBet;
    public int rewardCoins;
    /// <summary>
    /// Set once the stake has been subtracted from playerProgress, so refreshPlayerCoins stops
    /// subtracting the pending stake a second time.
    /// </summary>
    private bool m_BetComiited = false;
    public bool allowBetInc = true;

    public static string TITLE_MAIN = "TitleMain";
    public static string TITLE_WIN = "TitleWin";
    public static string TITLE_LOSE = "TitleLose";
    private GameObject m_CurrentTitle;
    private Vector3 m_TitlePos;
    private AudioLowPassFilter filter;
    private string backActionLookAtGambleId;
    private int gambleWinAmtCoins;

    /// <summary>
    /// Inner wheel angle captured when a bet is made, used as the lerp start in Update.
    /// </summary>
    private float innerRotationBaseStart;

    private void Awake()
    {
        // The loading screen is told about the level change in Awake so it is handled before Start
        // builds any display objects.
        if (LoadingScreenComponent.instance)
        {
            LoadingScreenComponent.instance.handleLevelChangeAwake();
        }

        // Both shared SWFs are preloaded here because Start builds clips that draw on them.
        MovieClipPlayer.preloadSWF(GameConstants.SHARED_FONTS_SWF);
        MovieClipPlayer.preloadSWF(GameConstants.SHARED_UI_SWF);

        // The configured minimum bet is a default only; OnAppReady overwrites it when the screen
        // is entered with a gamble reward.
        minBetAmt = GameConfigVO.instance.minBetAmt;
    }

    // Use this for initialization
    void Start()
    {
        Application.targetFrameRate = 60;

        // The overlay UI (back button, panels, coin counter) is built from its own clip on the
        // overlay camera's stage, separate from the wheel clip in mcb.
        this.screen = new MovieClip(GameConstants.GAMBLE_CONTAINER);
        MovieClipOverlayCameraBehaviour.instance.stage.addChild(this.screen);
        this.screen.stopAll();

        innerContainer = this.screen.getChildByName<MovieClip>("inner");
        // The container is emptied so that each panel added later (bet, win, lose) is its only
        // child once the previous one has slid away.
        innerContainer.removeAllChildren();

        btn_back = this.screen.getChildByName<MovieClip>("btn_back");
        ScreenUtils.createButtonWithLabel(btn_back, "Back", onBack);

        ball = GameObject.Find("Ball");
        mcb = this.GetComponent<MovieClipBehaviour>();

        // A clear 1x1 sprite added to the wheel stage with a world z offset of 2.9.
        var bg = new Sprite();
        bg.graphics.drawSolidRectangle(Color.clear, 0, 0, 1, 1);
        bg.zWorldOffset = 2.9f;
        mcb.stage.addChild(bg);

        main = mcb.movieClip.getChildByName<MovieClip>("main");
        wheel_inner = main.getChildByName<MovieClip>("wheel_inner");
        ball_container = main.getChildByName<MovieClip>("ball_container");
        ballMc = ball_container.getChildByName<MovieClip>("ball");

        // innerRotationBase is reapplied on every frame because the wheel_inner timeline would
        // otherwise overwrite its rotation as it plays.
        main.addEventListener(CEvent.ENTER_FRAME, (CEvent e) =>
        {
            wheel_inner.rotation = innerRotationBase;
        });

        // At frame 80 each pass counts as one spin. The timelines are restarted unless a bet has
        // been made, the target count is reached and the inner wheel has finished turning to its
        // slot; only then does playback run on to the last frame.
        main.addFrameScript(80, (CEvent e) =>
        {
            currentSpinCount++;

            if (!introSpin && currentSpinCount >= targetSpinCount && targetInnerRotationLerpTime == -1)
            {
            }
            else
            {
                main.gotoAndPlay(1);
                wheel_inner.gotoAndPlay(1);
                ball_container.gotoAndPlay(1);
            }
        });

        // On the last frame the three timelines stop, spinning is cleared so new bets are
        // accepted, and the outcome is resolved from targetSlotId.
        main.addFrameScript(main.totalFrames, (CEvent e) =>
        {
            if (introSpin)
            {
                main.gotoAndPlay(1);
                wheel_inner.gotoAndPlay(1);
                ball_container.gotoAndPlay(1);
            }
            main.stop();
            wheel_inner.stop();
            ball_container.stop();
            spinning = false;
            onSpinCompleted();
        });

        // The timelines stay stopped until initSpinPos below restarts them, after the frame
        // scripts have been registered.
        main.stop();
        wheel_inner.stop();
        ball_container.stop();
        // Coin changes raised elsewhere, such as store purchases, refresh both the coin counter
        // and the bet label.
        CongaUIController.instance.eventDispatcher.addEventListener(PlayerCoinsChangeEvent.PLAYER_COINS_CHANGE_EVENT, onCoinsChange);

        initSpinPos();
        introSpin = true;

        m_CurrentTitle = GameObject.Find(TITLE_MAIN);
        // The main title's resting position is stored once; setActiveGoTitle moves titles 50 units
        // up from it to hide them and back to it to show them.
        m_TitlePos = m_CurrentTitle.transform.localPosition;

        GameSoundManager.instance.PlayMusicStr(SfxConstants.SFX_ROULETTE_MUSIC);

        if (GameSoundManager.instance.music)
        {
            // A low-pass filter is reused or added on the music source and set to 409 Hz to muffle
            // the music until a bet is placed, when FadeLowPass opens it up.
            filter = GameSoundManager.instance.music.gameObject.GetComponent<AudioLowPassFilter>();
            if (!filter)
            {
                filter = GameSoundManager.instance.music.gameObject.AddComponent<AudioLowPassFilter>();
            }
            filter.cutoffFrequency = 409f;
        }

        if (LoadingScreenComponent.instance)
        {
            LoadingScreenComponent.instance.forceLoadingScreenTop();
            LoadingScreenComponent.instance.hideLoadingScreenModal(1f);
        }
    }

    /// <summary>
    /// Leaves without betting. The lookAtGambleId captured in OnAppReady is passed back so the menu
    /// can focus on the gamble that opened this screen.
    /// </summary>
    private void onBack(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);

        LoadingScreenComponent.instance.showLevelLoading().OnComplete(() =>
        {
            var backOptions = new MenuOptionsVO("map");
            backOptions.lookAtGambleId = backActionLookAtGambleId;
            CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, backOptions);
        });

        GameSoundManager.instance.playSfx(SfxConstants.SFX_MAP_BACK_TO_MENU);
    }


    /// <summary>
    /// Reads player data and entry options, then shows the bet panel. Entering with a positive
    /// gambleReward turns the stake into a fixed reward: bet changes are turned off, the back
    /// button is hidden and minBetAmt equals the reward, so the colour buttons are enabled at once.
    /// </summary>
    private void OnAppReady()
    {
        playerProgress = GameConfigComponent.instance.playerProgress;

        allowBetInc = true;
        var menuGambleOptions = CoreApplication.instance.currentLevelOptions as MenuOptionsVO;
        if (menuGambleOptions != null && menuGambleOptions.gambleReward > 0)
        {
            rewardCoins = menuGambleOptions.gambleReward;
            minBetAmt = rewardCoins;
            allowBetInc = false;
            // The reward and look-at id are cleared on the shared options object so that coming
            // back to this level with the same options does not grant them again.
            menuGambleOptions.gambleReward = 0;
        }

        if (menuGambleOptions != null && !string.IsNullOrEmpty(menuGambleOptions.lookAtGambleId))
        {
            backActionLookAtGambleId = menuGambleOptions.lookAtGambleId;
            menuGambleOptions.lookAtGambleId = null;
        }

        if (!allowBetInc)
        {
            btn_back.visible = false;
        }

        showRedBlackWithCoinsAmt();
        refreshPlayerCoins();
        Analytics.track(GameConstants.TRACK_SCREEN, Tweener.Hash("name", this.GetType().Name
                                                                     , "rewardCoins", rewardCoins
                                                                     , "c", playerProgress.coins));
    }

    /// <summary>
    /// Slides the current title 50 units up at once and slides the named title into the stored
    /// position after a 2-second delay; a missing title is simply skipped.
    /// </summary>
    private void setActiveGoTitle(string titleName)
    {
        GameObject newTitle = GameObject.Find(titleName);
        //minimize exiting title
        if (m_CurrentTitle)
        {
            Tweener.addTween(m_CurrentTitle, Tweener.Hash("localPosition", m_TitlePos + new Vector3(0, 50, 0), "transition", Tweener.TransitionType.easeInQuad, "delay", 0));
            m_CurrentTitle = null;
        }
        else if (newTitle)
        {
        }
        m_CurrentTitle = newTitle;
        //maximize new title
        if (m_CurrentTitle)
        {
            Tweener.addTween(m_CurrentTitle, Tweener.Hash("localPosition", m_TitlePos, "transition", Tweener.TransitionType.easeInQuad, "delay", 2));
        }
    }

    /// <summary>
    /// Builds the place-bet panel, wires its buttons and slides it in, after sending any previous
    /// panel away.
    /// </summary>
    private void showRedBlackWithCoinsAmt()
    {
        closeCloseScreen();

        innerContainer = this.screen.getChildByName<MovieClip>("inner");
        inner = new MovieClip(GameConstants.GAMBLE_PLACEBET);
        innerContainer.addChild(inner);

        coins_container = this.screen.getChildByName<MovieClip>("coins_container");
        red_btn = inner.getChildByName<MovieClip>("red_btn");
        black_btn = inner.getChildByName<MovieClip>("black_btn");
        item_cnt = inner.getChildByName<TextField>("item_cnt");
        var btn_add = inner.getChildByName<MovieClip>("btn_add");
        var btn_sub = inner.getChildByName<MovieClip>("btn_sub");

        ScreenUtils.createButtonWithLabel(red_btn, "RED", onRed);
        ScreenUtils.createButtonWithLabel(black_btn, "BLACK", onBlack);
        ScreenUtils.createButton(btn_add, onAddBet);
        ScreenUtils.createButton(btn_sub, onDecBet);

        ButtonUtils.autoFitTextField(item_cnt, new Vector2(0, 0), 0.1f);

        btn_add.visible = allowBetInc;
        btn_sub.visible = allowBetInc;

        Tweener.removeTweens(inner);
        // The tween target is read from inner.y before the next lines move the panel below the
        // screen, so it slides up from off-screen to its layout position. Swapping these steps
        // would tween to the off-screen position.
        Tweener.addTween(inner, Tweener.Hash("y", inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeInQuad, "delay", 0));
        mcl = screen.movieClipLayout;
        inner.y = Screen.height + mcl.localScreenSize.y;
        inner.alpha = 1;

        this.screen.visible = true;

        // Placing the bet panel always resets the committed flag so the coin counter again shows
        // coins minus the pending stake.
        m_BetComiited = false;
        refreshBetAmt();
        refreshBetButtons();

        GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELINFO_SLIDE_IN1);
    }

    /// <summary>
    /// Slides the current panel down and fades it out, then removes it from its parent.
    /// </summary>
    private void closeCloseScreen()
    {
        if (inner == null)
        {
            return;
        }

        // The panel is captured locally because callers assign a new panel to inner right after
        // this call; the completion must remove the old one.
        MovieClip innerRef = inner;
        Tweener.removeTweens(inner);
        Tweener.addTween(inner, Tweener.Hash("y", Screen.height + mcl.localScreenSize.y, "alpha", 0, "time", 0.75f, "transition", Tweener.TransitionType.easeInQuad, "delay", 0))
            .OnComplete(() =>
            {
                if (innerRef.parent != null)
                {
                    innerRef.parent.removeChild(innerRef);
                }
            });
    }

    /// <summary>
    /// Takes the stake from the player's coins and locks further bets until the last-frame script
    /// clears spinning. Only playerCoinsBet is subtracted; rewardCoins was never the player's.
    /// </summary>
    private void onCommitBet()
    {
        playerProgress.offsetCoins(-playerCoinsBet);
        m_BetComiited = true;
        spinning = true;
    }

    /// <summary>
    /// Commits the bet on red. A null event is allowed, in which case no button animation runs.
    /// </summary>
    public void onRed(CEvent e)
    {
        if (e != null)
        {
            ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        }
        if (spinning)
        {
            return;
        }

        onCommitBet();

        userSelectRed = 0;
        initBallDropWinLose(true);
        introSpin = false;
        // Random.Range with ints excludes the maximum, so the spin lasts 2 or 3 more loops than
        // the current count.
        targetSpinCount = currentSpinCount + UnityEngine.Random.Range(2, 4);

        closeCloseScreen();
        setBackEnabled(false);

        GameSoundManager.instance.playSfx(SfxConstants.SFX_ROULETTE_BET_RED);
        // Opens the music's low-pass filter from its muffled cutoff to 5000 Hz while the wheel
        // spins.
        StartCoroutine(FadeLowPass(5000f));
    }

    /// <summary>
    /// Lerps the filter cutoff from its current value to target. t grows by 0.35 per second, so the
    /// fade takes about 2.9 seconds; it does nothing if no filter was found.
    /// </summary>
    IEnumerator FadeLowPass(float target)
    {
        if (!filter)
        {
            yield break;
        }

        float from = filter.cutoffFrequency;
        float t = 0f;
        while (t < 1f)
        {
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime * 0.35f;
            if (t > 1) t = 1;
            filter.cutoffFrequency = Mathf.Lerp(from, target, t);
        }
    }

    /// <summary>
    /// Same flow as onRed with userSelectRed = 1 and a black outcome, but the event is dereferenced
    /// without a null check, so it needs a real button event.
    /// </summary>
    private void onBlack(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        if (spinning)
        {
            return;
        }

        onCommitBet();

        userSelectRed = 1;
        initBallDropWinLose(false);
        introSpin = false;
        targetSpinCount = currentSpinCount + UnityEngine.Random.Range(2, 4);

        closeCloseScreen();
        setBackEnabled(false);

        GameSoundManager.instance.playSfx(SfxConstants.SFX_ROULETTE_BET_BLACK);

        StartCoroutine(FadeLowPass(5000f));
    }

    /// <summary>
    /// Raises the stake by minBetAmt if the player can cover it. With 250 coins and a step of 100,
    /// the stake goes to 100 and then 200, and the third tap (300 &gt; 250) opens the no-coins box
    /// instead.
    /// </summary>
    private void onAddBet(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        if (playerCoinsBet + minBetAmt > playerProgress.coins)
        {
            var msgBox = CongaUIController.instance.showNoMoreCoinsMessagebox();
            msgBox.onCloseEvent = (obj) =>
            {
            };
            msgBox.onConfirmEvent = (obj) =>
            {
                // Confirming or closing through the confirm path opens the store; it only scrolls
                // to the premium coins header if the box was confirmed.
                var storeScreen = CongaUIController.instance.showStoreScreen(true);
                if (msgBox.confirmed)
                {
                    storeScreen.scrollToHeaderName(GameConstants.ITEMCLASS_COINS_PREMIUM_PURCHASE);
                }
            };
            Analytics.track(GameConstants.TRACK_ROULETTE_INSUFFICIENT_COINS, CoreApplication.Hash(
                                                                     "betAmt", (playerCoinsBet + minBetAmt)
                                                                    , "c", playerProgress.coins));

            return;
        }
        playerCoinsBet += minBetAmt;
        refreshPlayerCoins();
        refreshBetAmt();
        refreshBetButtons();

        var coins_txt = coins_container.getChildByName<TextField>("coins_txt");

        ButtonUtils.bounceAnim(coins_txt);
        ButtonUtils.bounceAnim(item_cnt, item_cnt.scaleX);

        GameSoundManager.instance.playSfx(SfxConstants.SFX_ROULETTE_INC_BET);
    }

    /// <summary>
    /// Lowers the stake by minBetAmt but never below zero; at 0 it returns without sound or
    /// refresh.
    /// </summary>
    private void onDecBet(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        if (playerCoinsBet - minBetAmt < 0)
        {
            return;
        }
        playerCoinsBet -= minBetAmt;
        refreshPlayerCoins();
        refreshBetAmt();
        refreshBetButtons();

        var coins_txt = coins_container.getChildByName<TextField>("coins_txt");

        ButtonUtils.bounceAnim(coins_txt);
        ButtonUtils.bounceAnim(item_cnt, item_cnt.scaleX);

        GameSoundManager.instance.playSfx(SfxConstants.SFX_ROULETTE_DEC_BET);
    }

    /// <summary>
    /// Total at stake and the base for the payout: the player's own stake plus any entry reward.
    /// </summary>
    private int getTotalBet()
    {
        return playerCoinsBet + rewardCoins;
    }

    private void refreshBetAmt()
    {
        if (item_cnt != null)
        {
            // The "#,##0" format adds thousands separators, so 12000 displays as "12,000".
            item_cnt.text = getTotalBet().ToString("#,##0");
            ButtonUtils.autoFitTextField(item_cnt, new Vector2(0, 0), 0.2f);
        }

        // inner is read without a null check, so this runs only while a panel exists; it is only
        // called from the bet panel flow and from coin-change events.
        var btn_add = inner.getChildByName<MovieClip>("btn_add");
        if (btn_add != null)
        {
            btn_add.visible = allowBetInc;
        }
        var btn_dec = inner.getChildByName<MovieClip>("btn_sub");
        if (btn_dec != null)
        {
            btn_dec.visible = allowBetInc;
        }
    }

    /// <summary>
    /// Before commit the counter shows a preview of coins left after the pending stake. After
    /// commit, coins already exclude it, so subtracting again would show the stake taken twice.
    /// </summary>
    private void refreshPlayerCoins()
    {
        var coins_txt = coins_container.getChildByName<TextField>("coins_txt");
        if (!m_BetComiited)
        {
            coins_txt.text = (playerProgress.coins - playerCoinsBet).ToString("#,##0");
        }
        else
        {
            coins_txt.text = playerProgress.coins.ToString("#,##0");
        }
        ButtonUtils.autoFitTextField(coins_txt, new Vector2(0, 0), 0.2f);
    }

    /// <summary>
    /// Colour buttons are dimmed and disabled while the total bet is below minBetAmt. Without a
    /// reward the total starts at 0, so at least one add is needed first.
    /// </summary>
    private void refreshBetButtons()
    {
        var canBet = true;
        if (minBetAmt > getTotalBet())
        {
            canBet = false;
        }
        red_btn.alpha = black_btn.alpha = canBet ? 1 : 0.5f;
        red_btn.mouseEnabled = black_btn.mouseEnabled = canBet;
    }

    private void onCoinsChange(CEvent e)
    {
        refreshPlayerCoins();
        refreshBetAmt();
    }

    /// <summary>
    /// Pays three times the total bet on slot 0, twice the total on a match with the chosen colour,
    /// and nothing otherwise. With a stake of 300 and no reward, 300 left at commit and a match
    /// later adds 600.
    /// </summary>
    private void onSpinCompleted()
    {
        Debug.Log("onSpinCompleted " + userSelectRed + ", " + isLandedIdRed(targetSlotId));
        var pl = GameConfigComponent.instance.playerProgress;
        if (targetSlotId == 0)
        {
            gambleWinAmtCoins = getTotalBet() * 3;
            showWin(gambleWinAmtCoins, "WIN COINS X3");
            Analytics.track(GameConstants.TRACK_ROULETTE_WIN, Tweener.Hash("m", 3
                                                            , "gambleWinAmtCoins", gambleWinAmtCoins
                                                            , "c", pl.coins));
        }
        else if (userSelectRed == 0 && isLandedIdRed(targetSlotId) || userSelectRed == 1 && isLandedIdBlack(targetSlotId))
        {
            gambleWinAmtCoins = getTotalBet() * 2;
            showWin(gambleWinAmtCoins, "WIN COINS X2");
            Analytics.track(GameConstants.TRACK_ROULETTE_WIN, Tweener.Hash("m", 2
                                                            , "gambleWinAmtCoins", gambleWinAmtCoins
                                                            , "c", pl.coins));
        }
        else
        {
            showLose(0);
            Analytics.track(GameConstants.TRACK_ROULETTE_LOSE, Tweener.Hash("c", pl.coins));
        }
    }

    /// <summary>
    /// Hides the bet panel, shows the win title and panel with the payout and message, and slides
    /// the panel in the same way as the bet panel.
    /// </summary>
    private void showWin(int winAmt, string msg = "")
    {
        setActiveGoTitle(TITLE_WIN);
        closeCloseScreen();

        innerContainer = this.screen.getChildByName<MovieClip>("inner");
        inner = new MovieClip(GameConstants.GAMBLE_WINNER);
        innerContainer.addChild(inner);

        var item_container = inner.getChildByName<MovieClip>("item_container");
        // This local item_cnt shadows the field, which still points at the bet panel's label.
        var item_cnt = item_container.getChildByName<TextField>("item_cnt");
        item_cnt.text = "+" + winAmt.ToString("#,##0");
        ButtonUtils.autoFitTextField(item_cnt, new Vector2(0, -6), 0.1f);

        var msg_txt = ButtonUtils.setText(inner, "msg_txt", msg);
        ButtonUtils.autoFitTextField(msg_txt, new Vector2(0, -6), 0.1f);

        ScreenUtils.createButtonWithLabel(inner, "btn_continue", "CONTINUE", onWinContinue);
        ScreenUtils.createButtonWithLabel(inner, "btn_close", "X", onWinContinue);

        Tweener.removeTweens(inner);
        Tweener.addTween(inner, Tweener.Hash("y", inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeInQuad, "delay", 0));
        mcl = screen.movieClipLayout;
        inner.y = Screen.height + mcl.localScreenSize.y;
        inner.alpha = 1;

        this.screen.visible = true;

        GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVEL_UNLOCKED1);
    }

    /// <summary>
    /// All panel buttons are disabled first so a second tap cannot start another cash-in and pay
    /// twice.
    /// </summary>
    private void onWinContinue(CEvent e)
    {
        (e.currentTarget as MovieClip).mouseEnabled = false;
        inner.getChildByName<MovieClip>("btn_continue").mouseEnabled = false;
        inner.getChildByName<MovieClip>("btn_close").mouseEnabled = false;
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);
        GameSoundManager.instance.playSfx(SfxConstants.SFX_ROULETTE_CONTINUE_CLICK);

        StartCoroutine(OnCashin(gambleWinAmtCoins));
    }

    /// <summary>
    /// Flies a coin counter from the win panel to the player's coin display over one second and
    /// credits the coins when it lands. It then waits for the tween plus one more second before
    /// leaving the screen.
    /// </summary>
    private IEnumerator OnCashin(int coinsAmt)
    {
        // The coin display's origin is converted to global and then into inner's local space so
        // the tween's x and y are in the same space as mc.
        var playerCoinsPos = coins_container.localToGlobal(new Vector2(0, 0));
        var localCoinsPos = inner.globalToLocal(playerCoinsPos);

        var item_container = inner.getChildByName<MovieClip>("item_container");
        var item_cnt = item_container.getChildByName<TextField>("item_cnt");

        var mc = new MovieClip(GameConstants.GAMBLE_ZOMBIECOINSCOUNTER_MC);
        inner.addChild(mc);
        mc.x = item_container.x;
        mc.y = item_container.y;
        var inner_item_cnt = mc.getChildByName<TextField>("item_cnt");
        inner_item_cnt.text = "+" + coinsAmt.ToString();

        mc.alpha = 1;
        var t = Tweener.addTween(mc, Tweener.Hash("alpha", 0f, "x", localCoinsPos.x, "y", localCoinsPos.y
                                                  , "scaleX", 0.5f, "scaleY", 0.5f, "time", 1f, "transition", Tweener.TransitionType.linear));
        t.OnCompleteWithTarget((DisplayObject target) =>
        {
            incCoins(coinsAmt);
            inner.removeChild(target);
        });

        GameSoundManager.instance.playSfx(SfxConstants.SFX_LEVELUP_COUNT_COINS1);
        item_cnt.text = "0";
        ButtonUtils.bounceAnim(item_cnt);

        yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
        yield return new WaitForSeconds(1f);

        onBackToMapFromSpinEnd();
    }

    /// <summary>
    /// Adds the winnings straight to playerProgress and writes the counter directly, without going
    /// through refreshPlayerCoins.
    /// </summary>
    private void incCoins(int amt)
    {
        ButtonUtils.bounceAnim(coins_container);

        var pl = GameConfigComponent.instance.playerProgress;
        pl.coins += amt;

        var coins_txt = coins_container.getChildByName<TextField>("coins_txt");
        coins_txt.text = pl.coins.ToString("#,##0");
    }

    /// <summary>
    /// winAmt and msg are not shown on the lose panel; both its buttons go to onLoseContinue.
    /// </summary>
    private void showLose(int winAmt, string msg = "")
    {
        setActiveGoTitle(TITLE_LOSE);
        closeCloseScreen();

        innerContainer = this.screen.getChildByName<MovieClip>("inner");
        inner = new MovieClip(GameConstants.GAMBLE_LOSE);
        innerContainer.addChild(inner);

        ScreenUtils.createButtonWithLabel(inner, "btn_continue", "CONTINUE", onLoseContinue);
        ScreenUtils.createButtonWithLabel(inner, "btn_close", "X", onLoseContinue);

        Tweener.removeTweens(inner);
        Tweener.addTween(inner, Tweener.Hash("y", inner.y, "alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeInQuad, "delay", 0));
        mcl = screen.movieClipLayout;
        inner.y = Screen.height + mcl.localScreenSize.y;
        inner.alpha = 1;

        this.screen.visible = true;

        GameSoundManager.instance.playSfx(SfxConstants.SFX_HUMAN_PANIC_MALE_10);
    }

    private void onLoseContinue(CEvent e)
    {
        ButtonUtils.bounceAnim(e.currentTarget as DisplayObject);

        GameSoundManager.instance.playSfx(SfxConstants.SFX_GENERAL_BTN_CONTINUE_CLICK1);
        onBackToMapFromSpinEnd();
    }

    /// <summary>
    /// After a finished spin, goes to the credits level when the entry options mark the end of the
    /// game, and otherwise to the map menu with the gamble id to look at.
    /// </summary>
    private void onBackToMapFromSpinEnd()
    {
        LoadingScreenComponent.instance.showLevelLoading().OnComplete(() =>
        {
            var menu_options = CoreApplication.instance.currentLevelOptions as MenuOptionsVO;
            if (menu_options != null && menu_options.isGameEnd)
            {
                CoreApplication.instance.loadLevel(GameConstants.CREDITS_LEVEL, null);
                return;
            }

            var backOptions = new MenuOptionsVO("map");
            backOptions.lookAtGambleId = backActionLookAtGambleId;
            CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU, backOptions);
        });
    }

    /// <summary>
    /// Starts from random angles of 0 to 359 for the outer wheel and the inner wheel, sets the
    /// inner target equal to the start so no move is pending, and renders one frame so the first
    /// frame shows those angles.
    /// </summary>
    public void initSpinPos()
    {
        mainRotationBase = UnityEngine.Random.Range(0, 360);
        targetInnerRotationBase = innerRotationBase = UnityEngine.Random.Range(0, 360);

        main.gotoAndPlay(1);
        wheel_inner.gotoAndPlay(1);
        ball_container.gotoAndPlay(1);

        main.rotation = mainRotationBase;
        mcb.renderFrame();
    }

    /// <summary>
    /// Draws the outcome up front. Random.Range(0, 100) gives 0 to 99, so a win chance of 30 wins
    /// on 30 of 100 values. A win picks a slot of the chosen colour and a loss picks a slot of the
    /// other colour.
    /// </summary>
    private void initBallDropWinLose(bool isRed)
    {
        currentSpinCount = 0;
        int chance = GameConfigVO.instance.gambleWinChance;
        bool isWin = UnityEngine.Random.Range(0, 100) < chance;

        if (isWin)
        {
            if (isRed)
            {
                targetSlotId = redNumbers[UnityEngine.Random.Range(0, redNumbers.Length)];
            }
            else
            {
                targetSlotId = blackNumbers[UnityEngine.Random.Range(0, blackNumbers.Length)];
            }
        }
        else
        {
            if (!isRed)
            {
                targetSlotId = redNumbers[UnityEngine.Random.Range(0, redNumbers.Length)];
            }
            else
            {
                targetSlotId = blackNumbers[UnityEngine.Random.Range(0, blackNumbers.Length)];
            }
        }

        innerRotationBaseStart = innerRotationBase;
        // The slot's position in allNumbers is used as the angle index, shifted by SLOT_ZERO_OFFSET.
        // For example, slot 7 sits at index 31 and gives -(9.72972 * (31 - 5)) = -252.973 degrees.
        targetInnerRotationBase = -(SLOT_SIZE * (Array.IndexOf(allNumbers, targetSlotId) + SLOT_ZERO_OFFSET));
        // Starting the lerp at 0 is what makes the frame-80 script wait: it will not end the spin
        // until Update has set this back to -1.
        targetInnerRotationLerpTime = 0;
        Debug.Log("targetSlotId=" + targetSlotId + ", isRed=" + isLandedIdRed(targetSlotId) + ", isBlack=" + isLandedIdBlack(targetSlotId));
    }

    /// <summary>
    /// Advances the inner wheel's move toward the target slot angle. Because the lerp time grows by
    /// 1 per frame and is clamped at 1, the wheel takes its target angle on the first Update after
    /// a bet, and the time then returns to -1.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (ballMc == null)
        {
            return;
        }

        // The 2D ball clip is only used as a position source; LateUpdate places the 3D ball object
        // at its spot.
        ballMc.visible = false;

        if (targetInnerRotationLerpTime != -1)
        {
            targetInnerRotationLerpTime += 1;
            if (targetInnerRotationLerpTime > 1f)
            {
                targetInnerRotationLerpTime = 1f;
            }
            innerRotationBase = Mathf.Lerp(innerRotationBaseStart, targetInnerRotationBase, targetInnerRotationLerpTime);
            if (targetInnerRotationLerpTime >= 1f)
            {
                targetInnerRotationLerpTime = -1;
            }
        }
    }

    /// <summary>
    /// Runs after the timelines have moved the clips this frame: it places the 3D ball at the ball
    /// clip's position and turns the Brass object by the negated rotation of wheel_inner's first
    /// child.
    /// </summary>
    private void LateUpdate()
    {
        if (ballMc == null)
        {
            return;
        }

        ball_container = main.getChildByName<MovieClip>("ball_container");

        ballMc.visible = false;
        ball.transform.localPosition = mcPosToWorld(main, ballMc);
        GameObject go = GameObject.Find("Brass");
        go.transform.rotation = Quaternion.Euler(0, 0, -(wheel_inner.getChildAt(0).rotation));
    }

    /// <summary>
    /// Takes mcObj's origin in global stage space and offsets x by this object's x and the second
    /// axis by this object's z, with ballYOffset as the third component. A null clip gives the zero
    /// vector.
    /// </summary>
    public Vector3 mcPosToWorld(DisplayObject main, DisplayObject mcObj)
    {
        if (mcObj == null)
        {
            return Vector3.zero;
        }

        var t = mcObj.localToGlobal(new Vector2(0, 0));

        return new Vector3(t.x + transform.position.x, transform.position.z + t.y, ballYOffset);
    }

    /// <summary>
    /// Membership test against the screen's own colour tables; 0 is neither black nor red.
    /// </summary>
    public static bool isLandedIdBlack(int num)
    {
        return Array.IndexOf(blackNumbers, num) != -1;
    }

    public static bool isLandedIdRed(int num)
    {
        return Array.IndexOf(redNumbers, num) != -1;
    }

    /// <summary>
    /// Fades the back button in or out over 0.75 seconds. When hiding, visibility is only turned
    /// off after the fade completes so the fade can be seen.
    /// </summary>
    private void setBackEnabled(bool setting)
    {
        if (setting)
        {
            btn_back.visible = true;
            Tweener.removeTweens(btn_back);
            Tweener.addTween(btn_back, Tweener.Hash("alpha", 1, "time", 0.75f, "transition", Tweener.TransitionType.easeOutQuad));
        }
        else
        {
            Tweener.removeTweens(btn_back);
            Tweener.addTween(btn_back, Tweener.Hash("alpha", 0, "time", 0.75f, "transition", Tweener.TransitionType.easeOutQuad))
                .OnComplete(() =>
                {
                    btn_back.visible = false;
                });
        }
    }
}
