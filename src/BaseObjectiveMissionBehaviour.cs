/*
 * Shared base for objective missions: initialisation places starting civilians and launches a
 * coroutine that runs the subclass civilian intro, waits for the level intro to finish and for
 * snake input to be enabled, then runs the subclass objectives. Subclasses build objectives from
 * the helpers here: snake-head and NPC speech bubbles, civilian facing and movement control, timed
 * waits that a tap can skip, mines dropped from the sky, an endless civilian wave that feeds a HUD
 * progress bar, and opening the exit portal. With skirmish enabled, the portal and skirmish
 * coroutines chain into each other round after round, sharing one SkirmishOptions whose roundId
 * they increment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.tweener;
using pumpkin.geom;
using pumpkin.core.text;
using pumpkin.events;

/**
 * Common mission template functions. 
 */
public class BaseObjectiveMissionBehaviour : MissionBehaviour
{
	
	/// <summary>
	/// Sentinel for npcSay's lookAt argument, meaning face the camera rather than a named scene
	/// object.
	/// </summary>
	protected const string NPCSAY_LOOKAT_CAMERA = "*camera*";
	
	protected LevelIntroBehaviour m_Intro;
	protected VeryBasicLevelBuilderBehaviour m_LevelBuilder;
	protected HUD.HUDObjectiveProgressBar m_ProgressBar;
	/// <summary>
	/// Time.time of the last progress speech, read by getlastProgressSpeechTimeSince; stays 0 until
	/// the first one.
	/// </summary>
	protected float m_lastProgressSpeech = 0;
	/// <summary>
	/// Exit portal created by OpenExitDoor.
	/// </summary>
	protected LevelExitBehaviour checkPoint;
	/// <summary>
	/// Ground positions (y = 0) of mines still falling; passed to getRandomFreePlacePos so that new
	/// drops avoid them.
	/// </summary>
	protected List<Vector3> m_SpawningMines = new List<Vector3>();
	/// <summary>
	/// Civilians placed on initialisation; a subclass can change it in OnObjectiveMissionInit,
	/// which runs first, and a value of 0 or less places none.
	/// </summary>
	protected int m_InitialCivilians = 5;
	/// <summary>
	/// Cached half-second wait for use by subclass coroutines.
	/// </summary>
	protected WaitForSeconds WaitForSeconds_halfSec = new WaitForSeconds(0.5f);
	
	/**
	 * Simple common awake component search. 
	 */
	public virtual void Awake()
	{
		// Expects a LevelIntroBehaviour in the scene; it is enabled here, but StartLevelIntro is
		// only called later from OnObjectiveMissionMain.
		m_Intro = (LevelIntroBehaviour)FindObjectOfType(typeof(LevelIntroBehaviour));
		m_Intro.enabled = true;
		m_LevelBuilder = (VeryBasicLevelBuilderBehaviour)FindObjectOfType(typeof(VeryBasicLevelBuilderBehaviour));
	}
		
	
	/// <summary>
	/// MissionManagerBehaviour calls this after setting the entry, the state and the copied
	/// properties, so OnObjectiveMissionInit can rely on them.
	/// </summary>
	public override void OnMissionInitialise()
	{
		OnObjectiveMissionInit();
		if (m_InitialCivilians > 0)
		{
			m_LevelBuilder.PlaceHumans(m_InitialCivilians, false);	
		}
		// The main sequence runs as a coroutine, so initialisation returns at once.
		StartCoroutine(OnObjectiveMissionMain());
	}
	
	public virtual void OnObjectiveMissionInit()
	{
	}
	
	public virtual IEnumerator OnObjectiveMissionMain()
	{
		// The subclass intro runs to completion before the level intro starts.
		yield return StartCoroutine(OnMissionCivilianIntro());
		
		m_Intro.StartLevelIntro();
		// wait for level intro to complete
		while (true) {
			yield return null;
			if (PauseManager.g_GamePaused) {
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForEndOfFrame();
			if (m_Intro.complete) {
				break;
			}
		}
		
		// wait for a gap in any civ conversation, before kicking in our objective start speech
		while (!SnakeController.instance.enabled) {
			yield return null;
			if (PauseManager.g_GamePaused) {
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(0.1f);
		}

		yield return StartCoroutine(OnDoObjectives());	
	}
	
	public virtual IEnumerator OnMissionCivilianIntro()
	{
		yield break;
	}
	
	public virtual IEnumerator OnDoObjectives()
	{
		yield break;
	}
	
	/// <summary>
	/// Settings for CivilianWaveTemplate. An objectiveTotal of 0 or less means the wave ends only
	/// when enabled is cleared. onSpawnCivilians receives each spawned list.
	/// </summary>
	public class CivilianWaveTemplateOptions
	{
		public string progressIcon;
		public string progressDesc;
		public bool enabled = true;
		public bool isRunning = true;
		public bool enableHudProgress = true;
		public string objectiveDescSpeechBark;
		public int objectiveTotal;
		public System.Action<List<CivilianNPC>> onSpawnCivilians;
	}
	
	/// <summary>
	/// Strings starting with ID_ are localisation keys; any other string is shown as given. Does
	/// nothing before the snake has a head.
	/// </summary>
	protected void addSnakeHeadProgressSpeech(string str)
	{
		// this version is for 'progress' speech that can be displayed by the objective, this has less priority than instant speech elements.
		if (str.StartsWith("ID_")) {
			str = Localization.t(str);
		}
		if (!SnakeController.instance.currentHead) {
			return;
		}
		var offset = new Vector3(0.2f, 0f, 0.43f);
		var go = SnakeController.instance.currentHead.gameObject;
		NarritiveSpeechBehaviour.speechBubble(go.transform.position + offset, str, 5f, go, GameConstants.SPEECH_PRIORITY_OBJECTIVE);
		// Recorded so that objectives can space out progress remarks through
		// getlastProgressSpeechTimeSince.
		m_lastProgressSpeech = Time.time;
	}
	
	protected float getlastProgressSpeechTimeSince()
	{
		return Time.time - m_lastProgressSpeech;
	}
	
	protected void addSnakeHeadSpeech(string str, TutSfxConfirm sfx = TutSfxConfirm.SpeechPop)
	{
		// A 9999 s timeout makes the bubble effectively persistent.
		addSnakeHeadSpeechWithTimeout(str, 9999f, sfx);
	}
	
	protected void addSnakeHeadSpeechWithTimeout(string str, float timeout, TutSfxConfirm sfx = TutSfxConfirm.SpeechPop)
	{
		if (str.StartsWith("ID_")) {
			str = Localization.t(str);
		}
		Vector3 offset = new Vector3(0.2f, 0f, 0.43f);

		// wont be able to speak until snake head in level launched... so this mission element 
		// wont work.
		if (!SnakeController.instance.currentHead) {
			return;
		}
		var go = SnakeController.instance.currentHead.gameObject;
		NarritiveSpeechBehaviour.speechBubble(go.transform.position + offset, str, timeout, go, GameConstants.SPEECH_PRIORITY_OBJECTIVE);
		// TutSfxConfirm.None, or any value without a case, plays no sound.
		switch (sfx)
		{
			case TutSfxConfirm.SpeechPop:
				GameSoundManager.instance.playSfx(SfxConstants.SFX_SPEECH_BUBBLE1);
				break;
			case TutSfxConfirm.Positive:
				GameSoundManager.instance.playSfx(SfxConstants.SFX_TUT_CORRECT_ACTION);
				break;
			case TutSfxConfirm.Negative:
				GameSoundManager.instance.playSfx(SfxConstants.SFX_TUT_WRONG_ACTION);
				break;
		}
	}
	
	protected void setInputEnabled(bool setting)
	{
		// Disabling SnakeController is the condition OnObjectiveMissionMain waits on. The
		// direction filter is reset to Vector3.one either way, and disabling also zeroes the
		// pending move vector.
		SnakeController.instance.enabled = setting;
		SnakeController.instance.m_AllowDirFilter = Vector3.one; 
		if (!setting) {
			SnakeController.instance.m_PlayerMoveVec = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Time is counted in whole intervals rather than by the clock, and time spent paused is left
	/// out. A mouse press or any touch ends the wait early, but only once the count passes minTime;
	/// with the defaults that is after about eleven 0.1 s ticks.
	/// </summary>
	public IEnumerator WaitOrSkip(float seconds, float interval = 0.1f, float minTime = 1f)
	{
		var t = 0f;
		while (t < seconds) {
			yield return null;
			if (PauseManager.g_GamePaused) {
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(interval);	
			t += interval;
			if (t > minTime && (Input.GetMouseButton(0) || Input.touchCount > 0)) {
				break;
			}
		}
	}
		
	// Extended npcSay is nice to add some speech with optional point at effect.
	protected void npcSay(string npcName, string str, bool cameraTarget = false, string lookAt = NPCSAY_LOOKAT_CAMERA)
	{
		// GameObject.Find finds active objects only, so the named NPC must exist and be active.
		var npc = GameObject.Find(npcName);
		var pos = npc.transform.position;
		// Passes priority 0, while snake-head speech uses SPEECH_PRIORITY_OBJECTIVE.
		NarritiveSpeechBehaviour.speechBubble(pos, str, 5f, npc, 0);
		if (cameraTarget) {
			CameraFollowBehaivour.instance.SetCameraPosLerp(npc.transform.position, 3f, npc);
		}
		// Any lookAt other than the sentinel is treated as the name of a scene object to face.
		if (lookAt == NPCSAY_LOOKAT_CAMERA) {
			civLookAtCamera(npcName);	
		} else {
			civLookAtObject(npcName, lookAt);
		}
	}
	
	protected void setAllCivsCanMove(bool canMove, string[] npcList = null, bool makeKinematic = true)
	{
		// With a list, only the named objects change, and each must carry a CivilianNPC. Without a
		// list, every civilian known to GameDirector changes. Frozen civilians are also made
		// kinematic unless makeKinematic is false.
		if (npcList != null) {
			for (var i = 0; i < npcList.Length; ++i) {
				var npc = GameObject.Find(npcList[i]);
				var civ = npc.GetComponent<CivilianNPC>();
				civ.canMove = canMove;
				if (makeKinematic) {
					civ.rigidbody.isKinematic = !canMove;
				}
			}
		} else {
			for (var i = 0; i < GameDirector.instance.civilians.Count; i++) {
				var civ = GameDirector.instance.civilians[i];
				civ.canMove = canMove;
				if (makeKinematic) {
					civ.rigidbody.isKinematic = !canMove;
				}
			}
		}
		
	}
	
	protected void civLookAtCamera(string npcName, bool forceNothingState = true)
	{
		var npc = GameObject.Find(npcName);
		var civ = npc.GetComponent<CivilianNPC>();
		civ.zombieAngle = -90f;
		if (forceNothingState) {
			civ.npcState = CivilianNPC.STATE_DO_NOTHING;	
		}
	}
	
	protected void civLookAtObject(string npcName, string targetObject, bool forceNothingState = true)
	{
		var npc = GameObject.Find(npcName);
		var civ = npc.GetComponent<CivilianNPC>();
		var fromPos = civ.transform.position;
		var toPos = GameObject.Find(targetObject).transform.position;
		
		// Points from the target to the civilian, because it is fromPos minus toPos.
		var delta = (fromPos - toPos).normalized;
		// Vector3.Angle is unsigned (0 to 180), so the sign comes from the cross product. Its y
		// equals -delta.z: the angle stays positive when delta.z is negative and is negated
		// otherwise. Example: delta (0,0,-1) gives +90 and delta (0,0,1) gives -90.
		float angle = Vector3.Angle(Vector3.right, delta);
		Vector3 cross = Vector3.Cross(Vector3.right,delta);
        if (!(cross.y > 0)) 
            angle = -angle;
		var angle360 = Angle.normaliseAngleDeg(angle);
		civ.zombieAngle = angle360;
		if (forceNothingState) {
			civ.npcState = CivilianNPC.STATE_DO_NOTHING;	
		}	
	}
	
	protected void setCivAngle (string npcName, float angle, bool forceNothingState = true)
	{
		var npc = GameObject.Find(npcName);
		var civ = npc.GetComponent<CivilianNPC>();
		civ.zombieAngle = angle;
		if (forceNothingState) {
			civ.npcState = CivilianNPC.STATE_DO_NOTHING;	
		}	
	}
	
	// Opens the 'exit' portal that leads to the win screen.
	public IEnumerator OpenExitDoor(SkirmishOptions skirmishOptions = null, BaseObjectiveMissionBehaviour completionMissionOnExit = null)
	{
		// Without options a default SkirmishOptions is created. Either way the completion time is
		// stamped and roundId is reset to 0.
		if (skirmishOptions == null) {
			skirmishOptions = new SkirmishOptions();
		}
		skirmishOptions.levelCompleteTime = Time.time;
		skirmishOptions.roundId = 0;

		// disable objective indicators so a mission objective target doesnt get in the way of player to exit.
		var allObjectives = (ObjectiveDestructableBehaviour[])FindObjectsOfType(typeof(ObjectiveDestructableBehaviour));
		for (var i = 0; i < allObjectives.Length; ++i) {
			if (!allObjectives[i]) {
				continue;
			}
			allObjectives[i].enabled = false;
		}
		
		// Bump up fencesize to place it well out of the way.
		
		var boxedResult = new List<Vector3>();
		// PlaceBestExitGatePosition fills boxedResult, with 1.24 as its size argument; the first
		// entry becomes the portal position.
		yield return StartCoroutine(m_LevelBuilder.PlaceBestExitGatePosition(boxedResult, 1.24f));
		var checkPointObj = (GameObject)Instantiate(Resources.Load(GameConstants.MISSION_EXIT_PORTAL));
		checkPointObj.transform.position = boxedResult[0];
		checkPoint = checkPointObj.GetComponent<LevelExitBehaviour>();
		checkPointObj.SendMessage("OpenDoor");
		addSnakeHeadSpeech("ID_MISSION_BASE_GO_THROUGH_EXIT_PORTAL", TutSfxConfirm.None);
		
		// Skirmish continuation needs both the options flag and the global config flag; the
		// skirmish coroutine then takes over the portal and sets itself as its completion mission.
		// Otherwise the portal completes the given mission, or this one.
		if (skirmishOptions.enabled && GameConfigVO.instance.enablePostCampaingSkirmish) {
			StartCoroutine(MissionSkirmishWaitClosePortal(skirmishOptions, checkPoint));
		} else if (completionMissionOnExit != null) {
			checkPoint.completionMissionOnExit = completionMissionOnExit;
		} else {
			checkPoint.completionMissionOnExit = this;
		}
		yield break;
	}
	
	public OffScreenIndicator addActivateIndicator(GameObject target)
	{
		// Hook this with an off screen indicator so player can see the objectives! (would be hard to  see centre objectives)
		return OffScreenIndicator.createOffScreenIndicator(target);
	}
	
	public OffScreenIndicator addActivateIndicator(ObjectiveDestructableBehaviour destructable)
	{
		var indicator = addActivateIndicator(destructable.gameObject);
		destructable.linkedGameObject.Add(indicator.gameObject);
		return indicator;
	}
	
	
	// drop func for military objects
	protected void dropMilitaryPrefab(string prefabName, Vector3 spawnPos, float time = 5f)
	{
		StartCoroutine(OnDropMilPrefab(prefabName, spawnPos, time));
	}
	
	/// <summary>
	/// Reserves the ground spot, grows a shadow there over 5 s, then tweens the mine from 25 units
	/// off along z down to the spot over 2 s with easeInCirc. Next it lands the mine, kills
	/// civilians under it, removes the shadow and releases the spot.
	/// </summary>
	private IEnumerator OnDropMilPrefab(string prefabName, Vector3 spawnPos, float time)
	{
		GameSoundManager.instance.playSfxRandom(SfxConstants.SFX_MINE_DROP_LIST);
		
		var finalDropPos = spawnPos;
		finalDropPos.y = 0;
		// Reserved so that later drops in DoSkirmishMinesDrop skip this spot; removed again by
		// value after landing.
		m_SpawningMines.Add(finalDropPos);
		
		// target shadow grows on the floor before the drop
		var shadowObj = PrefabPoolBehaivour.instance.instancePrefab(prefabName + "_shadow");
		shadowObj.transform.localScale = Vector3.zero;
		var t = Tweener.addTween(shadowObj, Tweener.Hash("scale", Vector3.one, "time", 5));
		shadowObj.transform.position = spawnPos;
		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));

		// animate the mine dropping
		var obj = PrefabPoolBehaivour.instance.instancePrefab(prefabName);
		var mine = obj.GetComponent<MineBehaivour>();
		if (mine) {
			// Layer 2 is used while falling and switched to 1 after landing.
			mine.layerId = 2; 
		}
		mine.setCollidersEnabled(false);
		obj.transform.position = finalDropPos + new Vector3(0f, 0f, 25f); // start from an off-screen pos
		t = Tweener.addTween(obj, Tweener.Hash("position", finalDropPos,"time", 2f, "transition", Tweener.TransitionType.easeInCirc));
		
		yield return StartCoroutine(TweenerUtils.waitTweenComplete(t));
		// play landing sfx...
		GameSoundManager.instance.playSfx(SfxConstants.SFX_MINE_LAND); 
		mine.setLanded();

		if (mine) {
			mine.layerId = 1; //Update mine layer after landing
		}
		
		if (mine) {
			mine.onDropKillOverlappingCivs();
		}
		// kill shadow one landed
		Destroy(shadowObj);
		m_SpawningMines.Remove(finalDropPos);
		yield break;
	}
	
	/// <summary>
	/// Keeps the level stocked with civilians until the objective total is reached. Every 0.5 s,
	/// plus any time paused, an empty level gets either one civilian or a batch of 2 to 5 placed by
	/// a coroutine.
	/// </summary>
	public IEnumerator CivilianWaveTemplate(CivilianWaveTemplateOptions options) 
	{
		// TEMPLATE DOES BASIC OBJECTIVE CHECK FOR ZOM CIV WAVEs
		if (options.enableHudProgress) {
			m_ProgressBar = HUD.instance.addObjectiveProgressBar(options.progressIcon, HUD.HUDObjectiveProgressBarType.Zombie);
			m_ProgressBar.setDesc(options.progressDesc);
		}
		
		var bonusCount = 0;
		var spawnCount = 0;
		var zombieCount = 0;
		while (options.enabled) {
			yield return null;
			if (PauseManager.g_GamePaused) {
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(0.5f); 
			
			// infinite civs in this objective.
			if (GameDirector.instance.civilians.Count < 1) {
				// every X spawns spawn a bonus lot of guys...
				bonusCount += 1;
				List<CivilianNPC> civList;
				// Random.Range with int arguments excludes the maximum, so this always compares
				// against 2 and a batch comes on every third empty check. Random.Range(2, 6) gives
				// 2 to 5.
				if (bonusCount > Random.Range(2, 3) )  {
					var cnt = Random.Range(2, 6);
					spawnCount += cnt;
					civList = new List<CivilianNPC>();
					yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(civList, cnt));
					bonusCount = 0;
				} else {
					// Single civilians do not add to spawnCount; only batches do.
					civList = m_LevelBuilder.PlaceHumans(1);
				}
				if (options.onSpawnCivilians != null) {
					options.onSpawnCivilians(civList);
				}
			}
			zombieCount = GameDirector.instance.adjustedZombieCount;
			var civTotal = GameDirector.instance.civilians.Count;
			if (options.enableHudProgress && m_ProgressBar != null) {
				m_ProgressBar.setWaveProgress(zombieCount, options.objectiveTotal, 1, false);
			}
			// Ends when the adjusted zombie count reaches objectiveTotal, or when the level is
			// empty and batch spawns alone have reached it. Example: objectiveTotal 10 with three
			// batches of 4 spawned and no civilians left gives 12 >= 10, so the wave ends.
			if (options.objectiveTotal > 0 && (zombieCount >= options.objectiveTotal || (civTotal == 0 && spawnCount >= options.objectiveTotal))) {
				break;
			}
		}
		if (options.enableHudProgress && m_ProgressBar != null) {
			m_ProgressBar.close();
		}
	}
	
	/// <summary>
	/// Returns a target count in proportion to the area of the level builder's bounds: 0.3, 0.5 or
	/// 0.7 of it for d = 1, 2 or 3, and 0 for any other d. Example: bounds of 10 by 8 give an area
	/// of 80, so d = 2 returns 40.
	/// </summary>
	public int SetDifficulty(int d)
	{
		int totalTargetCount = 0;
		string desiredDifficulity = "";
		
		//Sometimes the lvlbuilder is missing for some reasons... 
		if(!m_LevelBuilder)
			m_LevelBuilder = (VeryBasicLevelBuilderBehaviour)FindObjectOfType(typeof(VeryBasicLevelBuilderBehaviour));
				

		var lvlBnd = m_LevelBuilder.m_BoundsRestriction.size;
		
		float lvlBndX = lvlBnd.x;
		float lvlBndZ = m_LevelBuilder.m_BoundsRestriction.size.z;
		float areaBndTotal = lvlBndX * lvlBndZ;
		
		float areaSize = 1.00f;
		int totalAreaSize = Mathf.RoundToInt(areaBndTotal / areaSize);

		//.3 increment on difficulity
		if ( d == 1 ){
			totalTargetCount = Mathf.RoundToInt(totalAreaSize*.3f);
			desiredDifficulity = "EASY";
		}
		
		//.5 increment on difficulity
		if ( d == 2 ){
			totalTargetCount = Mathf.RoundToInt(totalAreaSize*.5f);
			desiredDifficulity = "MEDIUM";
		}
		
		//.7 increment on difficulity
		if ( d == 3 ){
			totalTargetCount = Mathf.RoundToInt(totalAreaSize*.7f);
			desiredDifficulity = "HARD";
		}

		return totalTargetCount;
	}
	
	/// <summary>
	/// After 5 s it makes sure civilians exist, then waits up to 5 s more for a crossing or an
	/// empty level. It then gives the portal a 10 s expiry with a countdown bar, destroys the
	/// portal and starts the next round.
	/// </summary>
	public IEnumerator MissionSkirmishWaitClosePortal(SkirmishOptions skirmishOptions, LevelExitBehaviour checkPoint)
	{	
		
		
		checkPoint.completionMissionOnExit = this;
		// give some time for them ot move away.
		yield return new WaitForSeconds(5f);
		
		// Ensure civs
		while (GameDirector.instance.civilians.Count == 0) {
			// Calls PlaceHumansCo with a null list, repeated until at least one civilian exists.
			yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(null));
		}
		
		// Wait for the portal to be crossed or civs to be gone.
		var waitTriggerStart = Time.time;
		// The loop also stops if the portal object has been destroyed.
		while (checkPoint && !checkPoint.completed) {
			yield return null;
			if (PauseManager.g_GamePaused) {
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForEndOfFrame();
			if (GameDirector.instance.civilians.Count == 0) {
				break;
			}
			if (Time.time - waitTriggerStart > 5f) {
				break;
			}
		}
		
		// Quick succession. Try and milk them for all the convert progress we can in this final bit of time.
		var portalExpireTime = 10f;		
		// The loop below only watches checkPoint.expired, which depends on this deadline.
		checkPoint.m_ExpireTime = Time.time + portalExpireTime;
		addSnakeHeadSpeechWithTimeout(Localization.t("ID_MISSION_SKIRMISH_PORTAL_CLOSE", Localization.Hash("portalExpireTime", portalExpireTime)), portalExpireTime);
		var progressBar = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_PORTAL, HUD.HUDObjectiveProgressBarType.Zombie);
		progressBar.setDesc("Portal closing...");
		var startTime = Time.time;
		while (!checkPoint.expired) {
			yield return null;
			if (PauseManager.g_GamePaused) {
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(2f);
			// Remaining seconds, for example 10 - 4 = 6 after four seconds; refreshed about every
			// 2 s.
			progressBar.setWaveProgress(portalExpireTime - (Time.time - startTime), portalExpireTime, 1f, false);
		}
		NarritiveSpeechBehaviour.removeAll();
		progressBar.close();
		if (checkPoint) {
			checkPoint.destroyPortal();
		}
		
		yield return new WaitForSeconds(1f);
		
		// Start a new round..
		skirmishOptions.roundId++;
		addSnakeHeadSpeechWithTimeout(Localization.t("ID_MISSION_SKIRMISH_START", Localization.Hash("roundNum", skirmishOptions.roundId)), 5f);
		addSnakeHeadSpeechWithTimeout("Skirmish round 2", 5f);
		StartCoroutine(MissionSkirmish(skirmishOptions));
	}
	
	
	/// <summary>
	/// Runs one skirmish round. The target is the current adjusted zombie count plus
	/// targetZombiesPerRound times roundId times targetZombiesPerRoundMultiplier, rounded up; for
	/// example 10 per round, round 2 and multiplier 1.5 add 30. On success it either starts the
	/// next round directly or opens a portal handled by MissionSkirmishWaitClosePortal.
	/// </summary>
	public IEnumerator MissionSkirmish(SkirmishOptions skirmishOptions)
	{
		var bonusCount = 0;
		var spawnCount = 0;
		var zombiesToAdd = skirmishOptions.targetZombiesPerRound * (skirmishOptions.roundId * skirmishOptions.targetZombiesPerRoundMultiplier);
		var targetCount = GameDirector.instance.adjustedZombieCount + Mathf.CeilToInt(zombiesToAdd);
		// Mines start only in rounds strictly after minesStartRoundId.
		var baseEnableMines = (skirmishOptions.roundId > skirmishOptions.minesStartRoundId);
		var enableMines = baseEnableMines;
		
		// Setting debugSkipNextObjective ends the round as if the target had been met.
		while (!debugSkipNextObjective) {
			yield return null;
			if (PauseManager.g_GamePaused) {
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			yield return new WaitForSeconds(0.5f);
			if (GameDirector.instance.civilians.Count < 1) {
				// every X spawns spawn a bonus lot of guys...
				bonusCount += 1;
				if (bonusCount > Random.Range(2, 3)) {
					// A batch of 2 to 5 is scaled by targetCivPerRoundMultiplier and rounded up;
					// for example 3 times 1.5 gives 5.
					var cnt = Mathf.CeilToInt(Random.Range(2, 6) * skirmishOptions.targetCivPerRoundMultiplier);
					spawnCount += cnt;
					yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(null, cnt));
					bonusCount = 0;
				} else {
					// mineToCivRandChance works as a percentage, because Random.Range(0, 100)
					// yields 0 to 99.
					if (enableMines && Random.Range(0, 100) < skirmishOptions.mineToCivRandChance) {
						yield return StartCoroutine(DoSkirmishMinesDrop(skirmishOptions.mineDropsPerRound));
					}
					m_LevelBuilder.PlaceHumans(1);
				}
			}
			
			if (GameDirector.instance.adjustedZombieCount >= targetCount) {
				break;
			}
		}
		
		addSnakeHeadSpeechWithTimeout("ID_MISSION_GOT_EM_ALL_FOR_ROUND", 5f);
		yield return new WaitForSeconds(3f);
		
		if (!skirmishOptions.enabledPortals) {
			skirmishOptions.roundId++;
			addSnakeHeadSpeechWithTimeout(Localization.t("ID_MISSION_SKIRMISH_START", Localization.Hash("roundNum", skirmishOptions.roundId)), 5f);
			StartCoroutine(MissionSkirmish(skirmishOptions));
		} else {
			var boxedResult = new List<Vector3>();
			yield return StartCoroutine(m_LevelBuilder.PlaceBestExitGatePosition(boxedResult, 1.24f));

			var checkPointObj = (GameObject)Instantiate(Resources.Load("Prefabs/ExitPortal"));
			checkPointObj.transform.position = boxedResult[0];
			var checkPoint = checkPointObj.GetComponent<LevelExitBehaviour>();
			checkPointObj.SendMessage("OpenDoor");
			addSnakeHeadSpeech("ID_MISSION_BASE_GO_THROUGH_EXIT_PORTAL");
			StartCoroutine(MissionSkirmishWaitClosePortal(skirmishOptions, checkPoint));
		}
	}
	
	/// <summary>
	/// Spawns the plane animation and waits 4 s, then tries amt drops 1 s apart. A drop is skipped
	/// when no free spot is found outside m_SpawningMines.
	/// </summary>
	public IEnumerator DoSkirmishMinesDrop(int amt) 
	{
		// Drop a plane...
		Instantiate(Resources.Load("prefabs/military/PlaneAnim"));
		yield return new WaitForSeconds(4f);
		
		for (var i = 0; i < amt; ++i) {
			var spawnPos = Vector3.zero;
			if (m_LevelBuilder.getRandomFreePlacePos(ref spawnPos, 0.7f, m_SpawningMines)) {
				dropMilitaryPrefab("prefabs/military/Mine", spawnPos);
			}
			yield return new WaitForSeconds(1f);	
		}
	}
	
	/// <summary>
	/// ID_ keys are localised before the text is shown in white as HUD confirmation text.
	/// </summary>
	public void addMissionCompleteConfirmation(string msg)
	{
		if (msg.StartsWith("ID_")) {
			msg = Localization.t(msg);	
		}
		HUD.instance.addGenericConfirmText(msg, Color.white);
	}
}
