/*
 * Runs the scripted first tutorial as a chain of coroutines. OnMissionStart prepares the scene and
 * starts TutorialInit, which runs Greetings and then MoveLeft, MoveRight, MoveUp, MoveDown,
 * PickupItem, TurnBack and CreateConga in that order, ending at OpenExitDoor. Most hand-offs start
 * the next step by its method name as a string through RestartPosWithSmoke, RestartTutorial or
 * RestartZombiePosWithSmoke, so renaming a step coroutine breaks the chain without a compile
 * error. The steps share startPos as the reset point, m_PickupTarget for pickup polling, intro for
 * the zombie-conversion cutscene, and doneTurnBackTut, which decides where a restart after a death
 * resumes.
 */
using System.Collections;
using UnityEngine;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.analytics;

public class Tutorial1Mission : BaseObjectiveMissionBehaviour
{
    public const float WAIT_MOVE_SPEECH = 2f;
    /// <summary>
    /// Resources path of an extra prefab that is instantiated at mission start only when the string
    /// is non-empty.
    /// </summary>
    public string objectivePrefab;

    /// <summary>
    /// Position of the scene object "TutStartPos1", read once at start and used as the reset point
    /// for every restart, for the smoke puffs and for the swipe-back arrows.
    /// </summary>
    protected Vector3 startPos;
    /// <summary>
    /// Set in PickupItem to the head position where the civilian to be converted is placed.
    /// </summary>
    protected Vector3 zombieStartPos;
    
    /// <summary>
    /// TutorialPickupListener on the current snake head. PickupItem and TurnBack poll its pickedUp
    /// and pickupName fields, and RestartZombiePosWithSmoke replaces it with a new component.
    /// </summary>
    TutorialPickupListener m_PickupTarget;
    /// <summary>
    /// The scene's LevelIntroBehaviour, which supplies the tutorial zombie prefab and runs the
    /// civilian-conversion sequence whose complete flag PickupItem waits on.
    /// </summary>
    LevelIntroBehaviour intro;
    /// <summary>
    /// Becomes true once all three swipe-back triggers have been collected in order. After that,
    /// CongaRestartWithDeathWarning resumes at CreateConga instead of replaying TurnBack.
    /// </summary>
    bool doneTurnBackTut = false;
    
    override public void OnMissionInitialise()
    {
        // Starts the mission with zero initial civilians, because the tutorial spawns every
        // civilian it needs itself.
        m_InitialCivilians = 0;
    }
    
    override public void OnMissionStart()
    {
        Debug.Log("Tutorial1Mission:OnMissionStart()");
        
        // The scene must contain a LevelIntroBehaviour, because the result of the cast is
        // dereferenced on the very next line.
        intro = (LevelIntroBehaviour) FindObjectOfType(typeof(LevelIntroBehaviour));

        intro.tutorialZombiePrefab = GameConstants.TUT_ZOMBIE_DRONE1;                                        
        ZombieFollow.instance.enableZombieGroanSfx = false;
        
        if (!string.IsNullOrEmpty(objectivePrefab))
        {
            Instantiate(Resources.Load(objectivePrefab) as GameObject);
        }       

        PauseManager.enableGamePause = false;

        SnakeController.instance.moveSpeed = GameConstants.PLAYERSPEED_SLOW;
        SnakeController.instance.gameStarted = true;
        SnakeController.instance.enableBulletTime = false;
        
        // The scene needs an object named "TutStartPos1". Its position is captured only here.
        startPos = GameObject.Find("TutStartPos1").transform.position;
        
        // Life-lost events are routed to onLifeLost for the whole tutorial. The listener is
        // removed in OnMissionCompleted.
        SnakeController.instance.eventDispatcher.addEventListener(GameConstants.EVT_LIFELOST, onLifeLost);
        
        // prep zombie here
        ZombieFollow.instance.CreateIntroCivilian(GameConstants.TUT_START_CIV_DRONE_PREFAB, startPos);

        CameraFollowBehaivour.instance.targetObject = SnakeController.instance.currentHead.gameObject;
        
        // disable player input at first
        // -----------------------------
        m_PickupTarget = SnakeController.instance.currentHead.gameObject.AddComponent<TutorialPickupListener>();
        // The pickup listener is attached before input is turned off, so it already exists when
        // later steps poll it.
        setInputEnabled( false );
        
        // start tutorial        
        StartCoroutine( TutorialInit() );
    }
    
    override public void OnMissionCompleted()
    {
        SnakeController.instance.eventDispatcher.removeEventListener(GameConstants.EVT_LIFELOST, onLifeLost);
    }

    /// <summary>
    /// Returns false unconditionally, so completion is never reported through this check. The
    /// tutorial finishes by opening the exit door at the end of CreateConga.
    /// </summary>
    override public bool OnIsCompleted()
    {
        return false;
    }

    override public void OnDebugGUI()
    {
    }
     
    /// <summary>
    /// Points the camera at the head, shows the letterbox and hands off to Greetings. It ends
    /// without waiting for Greetings.
    /// </summary>
    public IEnumerator TutorialInit()
    {        
        CameraFollowBehaivour.instance.targetObject = SnakeController.instance.currentHead.gameObject;
        CameraFollowBehaivour.instance.cutSceneMode = false;
        HUD.instance.setLetterBox(true);        
        StartCoroutine( Greetings() );
        yield break;
    }
    
    /// <summary>
    /// Entry point used when RestartTutorial is called with "TutorialStart" after a wrong first
    /// swipe. It skips the greeting and goes straight to MoveLeft.
    /// </summary>
    public IEnumerator TutorialStart()
    {               
        CameraFollowBehaivour.instance.targetObject = SnakeController.instance.currentHead.gameObject;
        CameraFollowBehaivour.instance.cutSceneMode = false;
        StartCoroutine( MoveLeft() );
        yield break;
    }
    
    public IEnumerator Greetings()
    {      
        addCivSpeech("ID_TUT_HOWDY", TutSfxConfirm.SpeechPop);
        // yield return StartCoroutine makes this coroutine pause until WaitOrSkip finishes before
        // the next step begins.
        yield return StartCoroutine( WaitOrSkip(2.5f) );        
        // MoveLeft runs as an independent coroutine and is not awaited, so the skip button fades
        // in right away while MoveLeft is still running.
        StartCoroutine( MoveLeft() );
        
        // The skip button is optional, and the tween is added only if the HUD has one.
        if(HUD.instance.skip_btn != null)
        {
            Tweener.addTween(HUD.instance.skip_btn,Tweener.Hash("alpha",1));
        }
        
        yield break;
    }
        
    public IEnumerator MoveLeft()
    {            
        // Input stays off while the instruction bubble is shown and is turned back on only after
        // the wait.
        setInputEnabled( false );
        
        // Move Left
        addCivSpeech("ID_TUT_SWIPELEFT", TutSfxConfirm.SpeechPop);
        yield return StartCoroutine( WaitOrSkip(2.0f) );
        
        HUD.instance.setLetterBox(false);
        setInputEnabled( true );
        
        // The direction filter is set to the x axis for the left and right steps and to the z axis
        // for the up and down steps.
        SnakeController.instance.m_AllowDirFilter = new Vector3(1,0,0);
        // WaitMove returns on the first frame the move vector is non-zero. This step judges the
        // direction afterwards.
        yield return StartCoroutine( WaitMove() );
        // Waits one more frame, waits out any pause, then waits for end of frame, so the move
        // vector is read only after the game has applied the swipe.
        yield return 0;
        
        if(PauseManager.g_GamePaused)
        {
            yield return StartCoroutine(PauseManager.waitPaused());
        }
        
        yield return new WaitForEndOfFrame();
        
        // Only a clearly negative x counts as left. For example, x = -1 passes, x = 0.5 gives the
        // "other left" reply, and x = 0.05 falls within ±0.1 and gives the generic wrong reply.
        if ( SnakeController.instance.m_PlayerMoveVec.x < -0.1f )
        {            
            addCivSpeech("ID_TUT_YEEHAW", TutSfxConfirm.Positive);
            yield return StartCoroutine( WaitOrSkip(2.0f) );
                
            // On success the head is reset to startPos with smoke and the next step is started by
            // name.
            RestartPosWithSmoke( "MoveRight", true );
        }
        else
        {
            if ( SnakeController.instance.m_PlayerMoveVec.x > 0.1f )
            {
                addCivSpeech("ID_TUT_THE_OTHER_LEFT", TutSfxConfirm.Negative);
            }
            else
            {
                addCivSpeech("ID_TUT_BZZZZ_WRONG", TutSfxConfirm.Negative);
            }
            
            yield return StartCoroutine( WaitOrSkip(1.0f) );            
            
            // On failure RestartTutorial stops every coroutine on this behaviour, fades the screen
            // and replays from TutorialStart.
            RestartTutorial("TutorialStart", true);
        }
    }
    
    public IEnumerator MoveRight()
    {
        setInputEnabled( false );        
        
        // Move Right
        addCivSpeech("ID_TUT_SWIPE_RIGHT", TutSfxConfirm.SpeechPop);
        yield return StartCoroutine( WaitOrSkip(2.0f) );
        
        HUD.instance.setLetterBox(false);
        setInputEnabled( true );
        
        SnakeController.instance.m_AllowDirFilter = new Vector3(1,0,0);
        yield return StartCoroutine( WaitMove() );
        yield return 0;
        
        if(PauseManager.g_GamePaused)
        {
            yield return StartCoroutine(PauseManager.waitPaused());
        }
        
        yield return new WaitForEndOfFrame();
                    
        // Only x above 0.1 counts as right. Any other value, including a near-zero one, is treated
        // as wrong and replays this step.
        if ( SnakeController.instance.m_PlayerMoveVec.x > 0.1f )
        {
            addCivSpeech("ID_TUT_YESS", TutSfxConfirm.Positive);
            yield return StartCoroutine( WaitOrSkip(2.0f) );
            
            RestartPosWithSmoke( "MoveUp", true );
        }
        else
        {
            addCivSpeech("ID_TUT_THATS_NOT_RIGHT", TutSfxConfirm.Negative);
            GameSoundManager.instance.playSfx( SfxConstants.SFX_MAP_CLICK_LEVEL_ICON );
            yield return StartCoroutine( WaitOrSkip(1.0f) );            
            
            RestartTutorial("MoveRight", true);
        }
        
        
    }
    
    public IEnumerator MoveUp()
    {
        setInputEnabled( false );
        
        addCivSpeech("ID_TUT_SWIPE_UP", TutSfxConfirm.SpeechPop);
        yield return StartCoroutine( WaitOrSkip(2.0f) );
        
        HUD.instance.setLetterBox(false);
        setInputEnabled( true );
        
        // Same as the left and right steps, but the filter is on the z axis, so success is judged
        // on m_PlayerMoveVec.z.
        SnakeController.instance.m_AllowDirFilter = new Vector3(0,0,1);
        yield return StartCoroutine( WaitMove() );
        
        // Unlike the left and right steps, this loop keeps polling until z leaves the ±0.1 band,
        // so a movement with |z| ≤ 0.1 is neither accepted nor rejected.
        while( true )
        {        
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();
            
            if ( SnakeController.instance.m_PlayerMoveVec.z < -0.1f )
            {
                addCivSpeech("ID_TUT_UP_ASSERTIVE", TutSfxConfirm.Negative);
                yield return StartCoroutine( WaitOrSkip(1.0f) );
                // break leaves the polling loop once the restart has been requested, so no further
                // checks run.
                RestartTutorial("MoveUp", true);
                break;
            }
            else if ( SnakeController.instance.m_PlayerMoveVec.z > 0.1f )
            {
                addCivSpeech("ID_TUT_THINGS_ARE_LOOKING_UP", TutSfxConfirm.Positive);
                yield return StartCoroutine( WaitOrSkip(2.0f) );
                RestartPosWithSmoke( "MoveDown", true );
                break;
            }
        }
    }
    
    public IEnumerator MoveDown()
    {
        setInputEnabled( false );
        addCivSpeech("ID_TUT_SWIPE_DOWN", TutSfxConfirm.SpeechPop);
        yield return StartCoroutine( WaitOrSkip(2.0f) );
        
        HUD.instance.setLetterBox(false);
        setInputEnabled( true );
        
        SnakeController.instance.m_AllowDirFilter = new Vector3(0,0,1);
        yield return StartCoroutine( WaitMove() );
        
        while( true )
        {        
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();
            
            if ( SnakeController.instance.m_PlayerMoveVec.z > 0.1f )
            {
                addCivSpeech("ID_TUT_THATS_NOT_DOWN", TutSfxConfirm.Negative);
                yield return StartCoroutine( WaitOrSkip(1.0f) );
                // Passing false only skips the immediate letterbox. The fade-out callback in
                // RestartTutorial still turns the letterbox on before the step restarts.
                RestartTutorial("MoveDown", false);
                break;
            }
            else if ( SnakeController.instance.m_PlayerMoveVec.z < -0.1f )
            {
                addCivSpeech("ID_TUT_WOOOP", TutSfxConfirm.Positive);
                yield return StartCoroutine( WaitOrSkip(2.0f) );
                // A correct down swipe ends the movement drills and moves on to PickupItem.
                RestartPosWithSmoke( "PickupItem", true );
                break;
            }
        }
    }
    
    public IEnumerator PickupItem()
    {
        // If an object named "TutPickup1" already exists it is reused. Otherwise the prefab is
        // loaded and placed at "TutPickupPos1" with a smoke puff.
        GameObject TutPickup1 = GameObject.Find( "TutPickup1" );
        if ( !TutPickup1 )
        {
            TutPickup1 = Instantiate( Resources.Load(GameConstants.TUT_PICKUP1) ) as GameObject;            
            TutPickup1.transform.position = GameObject.Find("TutPickupPos1").transform.position;
            
            addSmoke( TutPickup1.transform.position );
        }
        
        setInputEnabled( false );

        addCivSpeech("ID_TUT_MOVE_TO_ITEM", TutSfxConfirm.SpeechPop);
        yield return StartCoroutine( WaitOrSkip(2.0f) );
        
        HUD.instance.setLetterBox(false);
        setInputEnabled( true );
        
        // m_AllowDirFilter is not changed here, so it keeps the value set by the previous step.
        yield return StartCoroutine( WaitMove() );
        
        while( true )
        {
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();
            
            // The loop ends only once the listener on the head reports a pickup. The name of the
            // pickup is not checked in this step.
            if ( m_PickupTarget.pickedUp )
                break;
        }
        
        // turn off snake
        intro.cameraY = Camera.main.transform.position.y;        
        // The camera height is saved on intro first. Then the snake is disabled and its move
        // vector cleared, so the head stops where the pickup was collected.
        SnakeController.instance.enabled = false;
        SnakeController.instance.m_PlayerMoveVec = Vector3.zero;
        yield return StartCoroutine( WaitOrSkip(1.0f) );
        
        setInputEnabled( false );
        HUD.instance.setLetterBox(true);
        SnakeController.instance.currentHead.SetAnimAngleFromMoveVec(new Vector3(0,0,-1), false);
        // The head's collider is turned off for the cutscene that follows.
        SnakeController.instance.currentHead.gameObject.collider.enabled = false;
        
        addCivSpeech("ID_TUT_WHAT_THE", TutSfxConfirm.SpeechPop);
        yield return StartCoroutine( WaitOrSkip(2.0f) );
        
        // value for zombie
        Vector3 snakeHeadPos = SnakeController.instance.currentHead.gameObject.transform.position;        
        // The head position is captured before ResetFirstZombie so the civilian to be converted
        // can be placed exactly where the head stood.
        ZombieFollow.instance.ResetFirstZombie();
        
        // create civ to convert
        GameObject civToTurn = Instantiate( Resources.Load(GameConstants.TUT_START_TURN_CIV_PREFAB) ) as GameObject;
        // The civilian is enabled but cannot move, and it is given a fixed facing, so it stays in
        // place for the conversion.
        civToTurn.transform.position = snakeHeadPos;
        CivilianNPC Civ1 = civToTurn.GetComponent<CivilianNPC>();
        Civ1.enabled = true;
        Civ1.canMove = false;
        Civ1.direction = 90;
        Civ1.m_Anim.setBodyDirection(Angle.normaliseAngleDeg(Civ1.zombieAngle), false);
        
        // force walk anim frame        
        Civ1.m_Anim.stepZombieFrame();
                        
        // save pos for restart
        zombieStartPos = snakeHeadPos;
        
        // zombie mode
        intro.tutorialMode = true;
        // The conversion sequence runs as a coroutine on intro rather than on this behaviour, so
        // StopAllCoroutines here does not stop it. This loop only waits for intro.complete.
        intro.StartCoroutine(intro.FindRandomCivilianTarget());
        
        while( true )        
        {
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();

            if ( intro.complete )
            {
                break;
            }            
        }        
                
        addSnakeHeadSpeech("ID_TUT_BRAINZ", TutSfxConfirm.SpeechPop);        
        ZombieFollow.instance.enableZombieGroanSfx = true;
        yield return StartCoroutine( WaitOrSkip(2.0f) );
        
        // TurnBack is started by its name as a string, like the other step transitions.
        StartCoroutine("TurnBack");
    }

    IEnumerator TurnBack()
    {    
        // Any swipe-back object left from an earlier attempt is destroyed. The new one is renamed
        // so later Find calls locate it under the same name.
        GameObject TutorialSwipeBack = GameObject.Find("TutorialSwipeBack");
        if ( TutorialSwipeBack )
        {
            Destroy( TutorialSwipeBack );
        }
        
        TutorialSwipeBack = Instantiate( Resources.Load(GameConstants.TUT_SWIPEBACK1) ) as GameObject;
        TutorialSwipeBack.name = "TutorialSwipeBack";
                
        // Unity's overloaded null check also catches a destroyed component. A fresh listener is
        // added only when none is usable.
        if ( !m_PickupTarget )
        {
            m_PickupTarget = SnakeController.instance.currentHead.gameObject.AddComponent<TutorialPickupListener>();
        }
        
        // The arrow guide and the head are both moved to startPos so the route drawn by the arrows
        // starts at the head.
        TutorialSwipeBack.transform.position = startPos;
        SnakeController.instance.currentHead.gameObject.transform.position = startPos;
        addSmoke( startPos );
        
        MovieClipBehaviour swipeContainerMcb = TutorialSwipeBack.GetComponent<MovieClipBehaviour>();   

        MovieClip swipeContainerMc = swipeContainerMcb.movieClip;        
        // Alpha is set to 0 and the frame rendered before the tween starts, so the guide fades in
        // from invisible instead of appearing at full alpha for one frame.
        swipeContainerMc.alpha = 0;
        swipeContainerMcb.renderFrame();
        Tweener.addTween( swipeContainerMc, Tweener.Hash( "alpha", 1 ) );
        
        // get arrows
        MovieClip a0 = swipeContainerMc.getChildByName<MovieClip>("a0");
        // The three arrow children each show one leg of the route. Only a0 is visible at first,
        // and each correct trigger switches to the next arrow.
        MovieClip a1 = swipeContainerMc.getChildByName<MovieClip>("a1");
        MovieClip a2 = swipeContainerMc.getChildByName<MovieClip>("a2");        
        a0.visible = true;
        a1.visible = false;
        a2.visible = false;
                                
        // first bit
        // ---------
        m_PickupTarget.usePickups = false;

        // Pickups are turned off on the listener for the turn-back drill. The letterbox and
        // disabled input keep the player still during the two explanation bubbles.
        HUD.instance.setLetterBox(true);
        setInputEnabled( false );  
                      
        // The camera looks at "SwipeBackPos1" during the explanation. It is pointed back at the
        // head once all three legs are done.
        CameraFollowBehaivour.instance.targetObject = GameObject.Find("SwipeBackPos1");
        
        addSnakeHeadSpeech("ID_TUT_TO_TURN_BACK_1", TutSfxConfirm.SpeechPop);
        yield return StartCoroutine( WaitOrSkip(2.0f) );

        addSnakeHeadSpeech("ID_TUT_RIGHT_DOWN_LEFT", TutSfxConfirm.SpeechPop);
        yield return StartCoroutine( WaitOrSkip(2.0f) );

        HUD.instance.setLetterBox(false);
        setInputEnabled( true );
        // The listener is reset before each leg so a pickup from the previous leg does not satisfy
        // the next check.
        m_PickupTarget.reset();
        
        while( true )        
        {
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();

            // Each leg accepts only its own trigger, _1 then _2 then _3. Any other pickup shows a
            // warning and calls RestartZombiePosWithSmoke, and because doneTurnBackTut is still
            // false this replays TurnBack from the start.
            if ( m_PickupTarget.pickedUp )
            {
                if ( m_PickupTarget.pickupName == "TutMovebackTargetPickupTrigger_1" )
                {
                    addSnakeHeadSpeech("ID_TUT_SWIPE_DOWN_THEN_LEFT", TutSfxConfirm.SpeechPop);
                    a0.visible = false;
                    a1.visible = true;
                    a2.visible = false;
                    break;
                }
                else
                {
                    setInputEnabled( false );
                    HUD.instance.setLetterBox(true);
                    addSnakeHeadSpeech("ID_TUT_AIM_FOR_GREEN_ARROWS", TutSfxConfirm.SpeechPop);
                    // A plain 4-second wait, not WaitOrSkip, so the warning stays up for the full
                    // time before the restart.
                    yield return new WaitForSeconds( 4 );
                    RestartZombiePosWithSmoke( "CongaRestartWithDeathWarning" );
                    yield break;
                }
            }            
        }
        
        // second bit
        // ----------
        m_PickupTarget.reset();
        
        // Second leg. It has the same structure as the first but expects
        // "TutMovebackTargetPickupTrigger_2" and then shows arrow a2.
        while( true )        
        {
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();

            if ( m_PickupTarget.pickedUp )
            {
                if ( m_PickupTarget.pickupName == "TutMovebackTargetPickupTrigger_2" )
                {
                    addSnakeHeadSpeech("ID_TUT_SWIPE_LEFT", TutSfxConfirm.SpeechPop);
                    a0.visible = false;
                    a1.visible = false;
                    a2.visible = true;
                    break;
                }
                else
                {
                    setInputEnabled( false );
                    HUD.instance.setLetterBox(true);
                    addSnakeHeadSpeech("ID_TUT_AIM_FOR_GREEN_ARROWS", TutSfxConfirm.SpeechPop);
                    yield return new WaitForSeconds( 4 );
                    RestartZombiePosWithSmoke( "CongaRestartWithDeathWarning" );
                    yield break;
                }
            }            
        }

        // third bit
        // ---------
        m_PickupTarget.reset();

        // Third leg. Collecting "TutMovebackTargetPickupTrigger_3" hides every arrow and completes
        // the drill, while any other pickup restarts it.
        while( true )        
        {
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();

            if ( m_PickupTarget.pickedUp )
            {
                if ( m_PickupTarget.pickupName == "TutMovebackTargetPickupTrigger_3" )
                {
                    setInputEnabled( false );
                    HUD.instance.setLetterBox(true);
                    a0.visible = false;
                    a1.visible = false;
                    a2.visible = false;
                    Tweener.addTween( swipeContainerMcb, Tweener.Hash( "alpha", 0 ) );
                    addSnakeHeadSpeech("ID_TUT_OH_YEAH", TutSfxConfirm.SpeechPop);
                    yield return new WaitForSeconds( 4 );
                    break;
                }
                else
                {
                    setInputEnabled( false );
                    HUD.instance.setLetterBox(true);
                    addSnakeHeadSpeech("ID_TUT_AIM_FOR_GREEN_ARROWS", TutSfxConfirm.SpeechPop);
                    yield return new WaitForSeconds( 4 );
                    RestartZombiePosWithSmoke( "CongaRestartWithDeathWarning" );
                    yield break;
                }
            }            
        }
        
        // The camera returns to the head before the guide fades out.
        CameraFollowBehaivour.instance.targetObject = SnakeController.instance.currentHead.gameObject;
        
        // fade out
        Tweener.addTween( swipeContainerMc, Tweener.Hash( "alpha", 0 ) ).OnComplete( () => {
            // The guide object is destroyed only when its fade-out tween completes.
            Destroy( swipeContainerMcb.gameObject );
        });        
                
        // Speed goes from the slow tutorial value to normal for the conga section.
        SnakeController.instance.moveSpeed = GameConstants.PLAYERSPEED_NORMAL;
        
        // start next
        doneTurnBackTut = true;
        // The flag is set before CreateConga starts, so any death from here on resumes at
        // CreateConga instead of TurnBack.
        StartCoroutine( CreateConga() );
    }

    /// <summary>
    /// Spawns civilians in three waves and waits for each to be eaten. Once the civilian count
    /// reaches zero, it opens the exit door.
    /// </summary>
    public IEnumerator CreateConga()
    {
        HUD.instance.setLetterBox(false);
        setInputEnabled( true );
        
        // create first civ
        CivilianNPC Civ1 = (Instantiate(Resources.Load(GameConstants.TUT_KILL_CIV_PREFABS[0])) as GameObject).GetComponent<CivilianNPC>();        
        // The first civilian always uses prefab index 0 and is placed at "TutCivSpawn1".
        Civ1.transform.position = GameObject.Find("TutCivSpawn1").transform.position;
        
        addSmoke( Civ1.transform.position );
        // Every spawned civilian is set to STATE_DO_NOTHING.
        Civ1.npcState = CivilianNPC.STATE_DO_NOTHING;
        addSnakeHeadSpeech("ID_TUT_EATHUMAN", TutSfxConfirm.SpeechPop);
                
        // Unity's overloaded bool turns false once the civilian object is destroyed, so this loop
        // waits until it has been eaten.
        while( Civ1 )
        {
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();           
        }
        addSnakeHeadSpeech("ID_TUT_MMMMMMMMMMMMMM", TutSfxConfirm.SpeechPop);

        
        // create second civ after waiting
        // ------------------        
        yield return new WaitForSeconds(5);
        // This civilian is given no position, so it appears wherever the prefab itself places it.
        Civ1 = (Instantiate(Resources.Load(GameConstants.TUT_KILL_CIV_PREFABS[0])) as GameObject).GetComponent<CivilianNPC>();
        
        addSmoke( Civ1.transform.position );
        Civ1.npcState = CivilianNPC.STATE_DO_NOTHING;
        addSnakeHeadSpeech("ID_TUT_MOREFOOD", TutSfxConfirm.SpeechPop);
        
        while( Civ1 )
        {
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();           
        }
        addSnakeHeadSpeech("ID_TUT_MOREBRAINSTHEBETTER", TutSfxConfirm.SpeechPop);
                     

        //Spawn final 4, 1 second apart from one another
               
        for (int i=0; i < 4; i++)
        {           
            // Random.Range with int arguments excludes the upper bound, so the index always falls
            // between 0 and Length - 1.
            Civ1 = (Instantiate(Resources.Load(GameConstants.TUT_KILL_CIV_PREFABS[Random.Range(0,GameConstants.TUT_KILL_CIV_PREFABS.Length)])) as GameObject).GetComponent<CivilianNPC>();

            addSmoke(Civ1.transform.position);
            Civ1.npcState = CivilianNPC.STATE_DO_NOTHING;
                         
            yield return new WaitForSeconds(1);
            
            // The closing line is shown only after the fourth civilian's one-second wait.
            if (i == 3)
                addSnakeHeadSpeech("ID_TUT_BRRAAAIIINNNS", TutSfxConfirm.SpeechPop);
        }
        
        // lastCnt stops a line from repeating. For counts of 3, 2, 2, 1, 0 the code says "2 more"
        // once, skips the repeated 2, says "last one" at 1 and exits at 0.
        int lastCnt = -1;
        while( true )
        {
            yield return 0;    
            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            

            // The civilian count is sampled about once per second, not every frame.
            yield return new WaitForSeconds(1);

            // The count comes from GameDirector's full civilian list. Because the mission starts
            // with no civilians, it should hold only the ones spawned here.
            int cnt = GameDirector.instance.civilians.Count;
            
            if ( cnt == 2 && lastCnt != cnt )
            {
                 addSnakeHeadSpeech("ID_TUT_2_MORE_TO_GO", TutSfxConfirm.SpeechPop);
            }
            else if ( cnt == 1 && lastCnt != cnt )
            {
                addSnakeHeadSpeech("ID_TUT_LAST_ONE", TutSfxConfirm.SpeechPop);
            }
            else if ( cnt <= 0 )
            {
                break;
            }
            
            lastCnt = cnt;
        }
        
        SkirmishOptions skirmishOptions = new SkirmishOptions();
        // OpenExitDoor is given options with enabled set to false.
        skirmishOptions.enabled = false;
        StartCoroutine( OpenExitDoor(skirmishOptions, this) );
    }
    
    /// <summary>
    /// Returns on the first frame the move vector has any non-zero length. It does not check
    /// direction.
    /// </summary>
    public IEnumerator WaitMove()
    {
        while( true )
        {
            yield return 0;

            
            if(PauseManager.g_GamePaused)
            {
                yield return StartCoroutine(PauseManager.waitPaused());
            }
            
            yield return new WaitForEndOfFrame();
            
            if ( SnakeController.instance.m_PlayerMoveVec.sqrMagnitude > 0 )
                break;
        }
    }
    
    /// <summary>
    /// Invoke can call only an ordinary method by name, so this wrapper lets onLifeLost schedule
    /// the coroutine-based restart.
    /// </summary>
    void CreateCongaRestartWithDeathWarning()
    {        
        RestartZombiePosWithSmoke( "CongaRestartWithDeathWarning" );
    }
    IEnumerator CongaRestartWithDeathWarning()
    {
        // Before the turn-back drill is finished a death replays TurnBack. After it, the death
        // shows a wall warning and restarts CreateConga.
        if ( doneTurnBackTut )
        {
            addSnakeHeadSpeech("ID_TUT_DONT_RUN_INTO_WALLS", TutSfxConfirm.Negative);
                            
            // checkPoint comes from the base class and is destroyed before the conga restarts, if
            // it exists.
            if ( checkPoint )
            {
                Destroy( checkPoint.gameObject );
            }

            yield return StartCoroutine( WaitOrSkip(2.0f) );
                        
            StartCoroutine( CreateConga() );
        }
        else
        {
            StartCoroutine( TurnBack() );
        }
    }

    /// <summary>
    /// startFrom must match a coroutine method name exactly, because it is started by name after
    /// the fade and is also sent to analytics.
    /// </summary>
    void RestartTutorial(string startFrom, bool withLetterBox = false )
    {
        Debug.Log( "RestartTutorial" );  
        
        Analytics.track( GameConstants.TRACK_TUT_RESTART, CoreApplication.Hash("startFrom", startFrom) );
        
        // Stopping all coroutines first keeps the failed step, and anything it started, from
        // running on during the fade.
        StopAllCoroutines();                
        setInputEnabled( false );
        
        if ( withLetterBox )
        {
            HUD.instance.setLetterBox(true);
        }
        
        // The reset happens inside the fade-in callback, while the screen is covered. The named
        // step starts only after the fade-out finishes.
        HUD.instance.fadeIn(delegate()
        {
            NarritiveSpeechBehaviour.removeAll();
            // Moves the camera's target object, which is the snake head during the movement
            // drills, back to startPos.
            CameraFollowBehaivour.instance.targetObject.transform.position = startPos;            
            SnakeController.instance.currentHead.SetAnimAngleFromMoveVec(new Vector3(0,0,-1), false);
                                                       
            HUD.instance.fadeOut( delegate(){
                HUD.instance.setLetterBox(true);
                SnakeController.instance.enabled = true; 
                StartCoroutine(startFrom);
            });
        });
    }
    
    /// <summary>
    /// Advances to the next step on success. Unlike the other restarts, it neither stops running
    /// coroutines nor fades, so callers invoke it as their last action.
    /// </summary>
    void RestartPosWithSmoke(string nextCo, bool withLetterBox = false)
    {
        Debug.Log( "RestartPosWithSmoke" );  
        
        SnakeController.instance.enabled = true;        
        SnakeController.instance.m_PlayerMoveVec = Vector3.zero;
        addSmoke( startPos );
        CameraFollowBehaivour.instance.targetObject.transform.position = startPos;                        
        SnakeController.instance.currentHead.SetAnimAngleFromMoveVec(new Vector3(0,0,-1), false);
        
        if ( withLetterBox )
        {
            HUD.instance.setLetterBox(true);
        }
                
        StartCoroutine(nextCo);
    }
    
    /// <summary>
    /// Recovery for the turn-back and conga stages. It stops every coroutine, rebuilds the first
    /// zombie at startPos from intro's tutorial prefab, and attaches a fresh pickup listener with
    /// pickups enabled.
    /// </summary>
    void RestartZombiePosWithSmoke(string nextCo)
    {
        Debug.Log( "RestartZombiePosWithSmoke" );
        
        StopAllCoroutines();

        ZombieFollow.instance.ResetFirstZombie();
        // The zombie is rebuilt at startPos using the prefab intro was given in OnMissionStart.
        ZombieFollow.instance.CreateFirstZombie("civi_1", startPos, intro.tutorialZombiePrefab, true );

        // A new listener replaces m_PickupTarget, so later polling reads only pickups collected
        // after the restart.
        m_PickupTarget = SnakeController.instance.currentHead.gameObject.AddComponent<TutorialPickupListener>();        
        m_PickupTarget.usePickups = true;
        
        SnakeController.instance.enabled = true;
        SnakeController.instance.m_PlayerMoveVec = Vector3.zero;
        addSmoke( startPos );
        CameraFollowBehaivour.instance.targetObject.transform.position = startPos;                        
        
        StartCoroutine(nextCo);
    }
    
    public void addSmoke(Vector3 pos)
    {
        VeryBasicLevelBuilderBehaviour.instance.addSmokePop(pos);
        GameSoundManager.instance.playSfxMinTime( SfxConstants.SFX_HUMAN_APPEAR_1, 0.3f );
    }
    
    public void addCivSpeech(string str, TutSfxConfirm sfx = TutSfxConfirm.SpeechPop)
    {
        // Offsets the bubble from the head so it sits beside the snake head and does not cover it.
        Vector3 offsetPos = new Vector3(0.2f,0,0.43f);
        GameObject head = SnakeController.instance.currentHead.gameObject;        
        NarritiveSpeechBehaviour.speechBubble( head.transform.position + offsetPos, str, 9999, head, GameConstants.SPEECH_PRIORITY_OBJECTIVE);
        
        // Plays the sound that matches the confirmation type. Values not listed play no sound.
        switch( sfx )
        {
            case TutSfxConfirm.SpeechPop:
                GameSoundManager.instance.playSfx( SfxConstants.SFX_SPEECH_BUBBLE1 );
                break;
            
            case TutSfxConfirm.Positive:
                GameSoundManager.instance.playSfx( SfxConstants.SFX_TUT_CORRECT_ACTION );
                break;
            
            case TutSfxConfirm.Negative:
                GameSoundManager.instance.playSfx( SfxConstants.SFX_TUT_WRONG_ACTION );
                break;
        }
    }
    
    void onLifeLost( CEvent e )
    {
        Debug.Log("Mission:onLifeLost");
        // The life-lost event is cancelled and the snake is disabled. RestartZombiePosWithSmoke
        // turns the snake back on when the scheduled restart runs.
        e.cancel();

        addSnakeHeadSpeech("ID_TUT_DOH", TutSfxConfirm.Negative);
        
        SnakeController.instance.enabled = false;                
                
        // The restart is delayed by 2 seconds so the "doh" bubble can be seen before the scene
        // resets.
        Invoke("CreateCongaRestartWithDeathWarning", 2.0f);
    }
}
