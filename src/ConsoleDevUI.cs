/*
 * Draws a developer console overlay with Unity immediate-mode GUI windows. Awake hands
 * OnConsoleGUI to ConsoleCommands as its options callback. When called, that callback scales the
 * GUI by 1.5 and draws the Level window and the Dev triggers window. It draws the Missions window
 * only while a mission manager exists. Each window stores its returned rect back into a static
 * field, so a dragged position holds on later frames. The window functions reach game singletons
 * directly to load levels, end missions, reset player progress and open UI screens. Update blocks
 * overlay-camera mouse input while a GUI control is held.
 */
using UnityEngine;
using System.Collections.Generic;


public class ConsoleDevUI : MonoBehaviour
{

	private Vector2 m_SndManagerScrollPos; //the scroll position of our SoundManager list of sounds
	/// <summary>
	/// GUILayout scroll views return the new position each call, so it must be stored here to
	/// persist between frames.
	/// </summary>
	private Vector2 m_MissionScrollPos;
	/// <summary>
	/// The search text is lowercased as it is read, so matching against lowercased keys and values
	/// ignores case.
	/// </summary>
	private string m_SndSearch = string.Empty;

	//----------------------------------------------------------------------------------------
	// HUD Scaling
	public static float baseStartX = 30.0f;
	public static float baseRectY = 180.0f;
	public static float baseRectW = 150.0f;
	public static float baseRectH = 220.0f;
	/// <summary>
	/// All rects are in unscaled units. windowRect1 starts at x = 30 + 150 + 20 = 200, and
	/// windowRect2 one more column over at 370, with size 300 by 440.
	/// </summary>
	public static Rect windowRect0 = new Rect( baseStartX, baseRectY, baseRectW, baseRectH*2 );
	public static Rect windowRect1 = new Rect( baseStartX+baseRectW + 20.0f, baseRectY, baseRectW, baseRectH );
	public static Rect windowRect2 = new Rect( (baseStartX+baseRectW + 20.0f)+(baseRectW + 20.0f), baseRectY, baseRectW*2, baseRectH*2);
	public static Rect windowRect3 = new Rect( baseStartX+baseRectW + 20.0f, baseRectY+20.0f, baseRectW, baseRectH+50 );
	public static Rect windowRect4 = new Rect( (baseStartX+baseRectW + 20.0f)+(baseRectW + 20.0f), (baseRectY+20f)+(baseRectH), baseRectW, baseRectH );
	public static Rect windowRect5 = new Rect( baseStartX, (baseRectY+20.0f)+(baseRectH) + 40, 500, baseRectH );

	//Profiler
	public static Rect profilerWndRect = new Rect( baseStartX + 300, (baseRectY+20.0f)+(baseRectH) + 40, 500, baseRectH );

	//----------------------------------------------------------------------------------------

	void Awake()
	{
		// Without this registration the console never calls OnConsoleGUI, and none of these
		// windows appear.
		ConsoleCommands.consoleOptionsMenuCallbackGUI = OnConsoleGUI;
	}

	void OnConsoleGUI( DebugConsole debugConsole, float offset )
	{
		// The 1.5 scale applies to every rect below, so windowRect0 at x 30 lands at 45 screen
		// pixels.
		GUI.matrix = Matrix4x4.Scale( Vector3.one * 1.5f );
		GUI.color = Color.green;
		
		// Assigning the returned rect keeps the position the user dragged the window to.
		windowRect0 = GUI.Window( 0, windowRect0, DoStatsLevelCtrl, "Level" );

		if( MissionManagerBehaviour.instance ){
			// Doubling blue brightens the tint, and the title shows the number of active missions.
			GUI.color = Color.blue*2; windowRect2 = GUI.Window(2, windowRect2, DoMissionWnd, "Missions "+MissionManagerBehaviour.instance.activeMissions.Count );
		}
		
		// This window uses id 6 although it stores windowRect3. Ids must stay distinct among
		// windows drawn in the same frame.
		GUI.color = Color.gray; windowRect3 = GUI.Window(6, windowRect3, DoDevTrigger, "Dev triggers" );	}

	void Update()
	{
		if( MovieClipOverlayCameraBehaviour.instance ){
			// hotControl is non-zero while a GUI control is pressed or dragged, so clicks on the
			// console do not also drive the overlay camera.
			if( GUIUtility.hotControl!=0 )	MovieClipOverlayCameraBehaviour.instance.enableMouse = false;
			else							MovieClipOverlayCameraBehaviour.instance.enableMouse = true;
		}
	}

	private void DoSoundManagerWnd( int windowId )
	{
		if( SoundManager.instance == null )
		{
			return;
		}
		
		m_SndSearch = GUILayout.TextField( m_SndSearch ).ToLower();
		m_SndManagerScrollPos = GUILayout.BeginScrollView( m_SndManagerScrollPos );
		
		// Reflection lists the public static fields of SfxConstants. Each field name becomes the
		// key and its value becomes the sound id.
		System.Reflection.FieldInfo[] fields = typeof(SfxConstants).GetFields( 
			System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static 
			);
		foreach( System.Reflection.FieldInfo fieldInfo in fields )
		{
			string key = fieldInfo.Name;
			string val = string.Empty+fieldInfo.GetValue( null );
			
			// Only names prefixed SFX_ or MUSIC_ are listed. For example, a search of "jump" would
			// match a key like SFX_JUMP.
			if( !key.StartsWith("SFX_") && !key.StartsWith("MUSIC_") ){
				continue;
			}
			if( string.IsNullOrEmpty(key) && string.IsNullOrEmpty(val) ){
				continue;
			}
			if( !string.IsNullOrEmpty(m_SndSearch) && 
			   	!key.ToLower().Contains(m_SndSearch) && !val.ToLower().Contains(m_SndSearch) ){
				continue;
			}
			
			// Settings are looked up by the constant's value, not by its field name.
			GameSoundManager.SoundSettingInfo sndInfo = GameSoundManager.instance.getSoundSettingInfo( val, null, true );
			float volume = sndInfo.volume;
			
			GUILayout.BeginHorizontal();
			GUILayout.Label( ""+key+"("+val+")" );
			volume = GUILayout.HorizontalSlider( volume, 0, 1f, GUILayout.Width(250.0f) );
			GUILayout.EndHorizontal();
			
			if( volume < 0.01f ) volume = 0.01f; //Keep in audible range.
			// Settings are written and playing sounds refreshed only when the slider moved, so
			// plain redraws change nothing.
			if( volume != sndInfo.volume )
			{
				sndInfo.volume = volume;
				GameSoundManager.instance.setSoundSettingInfo( val, sndInfo, null );
				GameSoundManager.instance.updatePlaying(val);
			}
			
			Transform t = SoundManager.instance.transform.FindChild(val);
			if( t )
			{
				SoundBehaivour sb = t.GetComponent<SoundBehaivour>();
				if( sb ){
				}
			}
		}
		
		GUILayout.EndScrollView();
		
		GUILayout.BeginHorizontal();
		if( GUILayout.Button("Clear sound cache" ) ){
			SoundManager.instance.clearCache();
		}
		if( GUILayout.Button("Save sound settings" ) ){
			GameSoundManager.instance.saveSoundSettings();
		}
		GUILayout.EndHorizontal();
		
		// The oversized drag rect covers the whole window, so it can be dragged from anywhere
		// inside it.
		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );
	}

	private void DoMissionWnd( int windowId )
	{
 		m_MissionScrollPos = GUILayout.BeginScrollView( m_MissionScrollPos );
		if( MissionManagerBehaviour.instance==null ) return;
		
		List<MissionBehaviour> missions = MissionManagerBehaviour.instance.activeMissions;
		for( int j=0; j<missions.Count; j++ )
		{
			MissionBehaviour m = missions[j];
			string desc = "Mission:"+MissionBehaviour.formatMissionDesc( m.missionEntry, m.missionState );
			// Completed missions get a label only. Unfinished ones also draw their own debug
			// controls through OnDebugGUI.
			if( missions[j].isCompleted() ){
				GUILayout.Label( "[COMPLETE]"+desc );
			}
			else
			{
				GUILayout.Label( desc );
				missions[j].OnDebugGUI();
			}
			GUILayout.Space(5.0f);
		}
		
		GUILayout.EndScrollView();
		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );
	}

	
	/// <summary>
	/// These fields persist between GUI frames. They hold the dev unlock text, whether that text
	/// field is visible, and whether the reset confirmation is showing.
	/// </summary>
	string showLevelUnlockLevelId = string.Empty;
	bool showLevelUnlockFieldVisible = false;
	private bool confirmReset = false;

	private void DoStatsLevelCtrl( int windowId )
	{
		//Calling the static instances explicitly so we can move this file to the resources folder.
		if( GUILayout.Button( "Back to map" ) )
		{
			CoreApplication.instance.loadLevel( GameConstants.LEVEL_MENU, new MenuOptionsVO("map") );
		}
		
		if( GUILayout.Button( "Restart level" ) )
		{
			// Reloads the current scene, passing the HUD's level info back in as the load options.
			CoreApplication.instance.loadLevel( HUD.instance.m_LevelInfo.unityLevelName, HUD.instance.m_LevelInfo );
		}
		
		if( GUILayout.Button( "End level [fail]" ) )
		{
			DebugManager.instance.DebugConsole.DisplayConsole = false;
			
			// The mission step is skipped when no primary mission is active, but the end-level
			// screen is still shown.
			if( MissionManagerBehaviour.instance.activePrimaryMission ){
				MissionManagerBehaviour.instance.activePrimaryMission.dev_failMission();
			}
			HUD.instance.showEndLevel(); //this allows for level end effects and fail message display
		}
		if( GUILayout.Button( "Complete level[success]" ) )
		{
			DebugManager.instance.DebugConsole.DisplayConsole = false;
			
			if( MissionManagerBehaviour.instance.activePrimaryMission ){
				MissionManagerBehaviour.instance.activePrimaryMission.completeMission();
			}
			HUD.instance.showEndLevel(); //this allows for level end effects and fail message display
		}
		if( GUILayout.Button( "Reset player" ) )
		{
			// Pressing the button again hides the confirm and cancel buttons.
			confirmReset = !confirmReset;
		}
		if( confirmReset ) {
			GUILayout.BeginVertical();
			if( GUILayout.Button( "CONFIRM RESET" ) )
			{
				Debug.Log("Ressting player data...");
				// Defaults are saved to prefs before the menu loads, so the reset survives the
				// reload.
				GameConfigComponent.instance.playerProgress.resetDefault();
				GameConfigComponent.instance.playerProgress.saveToPrefs();
				CoreApplication.instance.loadLevel( GameConstants.LEVEL_MENU, null );
			}
			if( GUILayout.Button( "CANCEL" ) ) {
				confirmReset = false;
			}
			GUILayout.EndVertical();
		}

		if( GUILayout.Button( "Roulette" ) )
		{
			CoreApplication.instance.loadLevel( GameConstants.LEVEL_GAMBLE, null );
		}
		
		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );
	}
	
	private void DoStatsWindow( int windowId )
	{
		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );
	}
	
	/// <summary>
	/// Shows a value-object field with minus and plus buttons. Each press converts the current
	/// value to float, adds or subtracts one, and writes it back, so "3" becomes 4 after one press
	/// of plus.
	/// </summary>
	private void doVOIncDecButton( pumpkin.core.net.ValueObject vo, string field )
	{
		GUILayout.BeginHorizontal();
			GUILayout.Label(field);
			GUILayout.Label(string.Empty+vo.getAttribute(field) );
			if( GUILayout.Button( "-" ) )
			{
				float fValue = pumpkin.core.net.ValueObject.convertToFloat(vo.getAttribute(field));
				fValue--; vo.setAttribute(field, fValue );
			}
			if( GUILayout.Button( "+" ) )
			{
				float fValue = pumpkin.core.net.ValueObject.convertToFloat(vo.getAttribute(field));
				fValue++; vo.setAttribute(field, fValue );
			}
		GUILayout.EndHorizontal();
	}
	
	private void DoProfilerWindow( int windowId )
	{
		// Draws the profiler only when its instance exists, but the window stays draggable either
		// way.
		if(UniSWFProfilerGUI.instance!=null)UniSWFProfilerGUI.instance.doGui();
		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );

	}

	private void DoConfirmWnd( int windowId )
	{
		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );
	}
	
	private void DoDevTrigger( int windowId )
	{
		if( GUILayout.Button( "Plane anim" ) )
		{
			// Loads the prefab from Resources and instantiates a new copy on every press.
			GameObject.Instantiate((GameObject)Resources.Load("prefabs/military/PlaneAnim"));
		}
		if( GUILayout.Button( "showPlayerLevel" ) )
		{
			CongaUIController.instance.showPlayerLevel(true);
		}
		if( GUILayout.Button( "showLevelUp" ) )
		{
			PlayerProgressVO pp = GameConfigComponent.instance.playerProgress;
			// Adds two to level progress before showing the level-up screen, then hides the
			// console so the screen is visible.
			pp.incLevelProgress(2);
			CongaUIController.instance.showLevelUp(false);
			DebugManager.instance.DebugConsole.DisplayConsole = false;
		}
		if( GUILayout.Button( "showLevelUnlock" ) )
		{
			// Each press toggles the field. On opening, the field is refilled with the last level
			// id saved in PlayerPrefs.
			showLevelUnlockFieldVisible =!showLevelUnlockFieldVisible;
			if( showLevelUnlockFieldVisible ){
				showLevelUnlockLevelId = PlayerPrefs.GetString("_dev_showLevelUnlockLevelId");
			}
		}
		if( showLevelUnlockFieldVisible ){
			GUILayout.BeginHorizontal();
			showLevelUnlockLevelId = GUILayout.TextField( showLevelUnlockLevelId );
			if( GUILayout.Button( "run" ) ){
				MenuOptionsVO cVO = new MenuOptionsVO("map");
				
				//get this level progress out so we can reset it
				LevelProgressVO progressVO = GameConfigComponent.instance.playerProgress.getLevelProgressForLevelId(showLevelUnlockLevelId,false);
				// The level is marked unavailable and its play and completed counts are zeroed, so
				// the unlock below plays as if for the first time.
				progressVO.available = false;
				progressVO.playCount = 0;
				progressVO.completedCount = 0;
				
				//do the unlock
				MapService.instance.findLevelById(showLevelUnlockLevelId).unlockLevel(true,true,true);
				
				CoreApplication.instance.loadLevel(GameConstants.LEVEL_MENU,cVO);
				DebugManager.instance.DebugConsole.DisplayConsole = false;
				// Stores the id so the next opening of the field starts with it.
				PlayerPrefs.SetString("_dev_showLevelUnlockLevelId",showLevelUnlockLevelId);
			}
			GUILayout.EndHorizontal();
		}
		if( GUILayout.Button( "showRoulette" ) )
		{
			// Loads the scene by its literal name rather than through a GameConstants value.
			CoreApplication.instance.loadLevel("routlette_1",null);
		}
		if( GUILayout.Button( "showNewBest" ) )
		{
			NewBestScoreScreen nb = CongaUIController.instance.showNewBestScoreScreen(10);
		}
		if( GUILayout.Button( "test" ) )
		{
			onTest();
		}
		
		GUI.DragWindow( new Rect( 0, 0, 10000, 10000 ) );
	}

	private void onTest() {
	}
	

}
