/*
 * Base class for missions that MissionManagerBehaviour adds as components. The manager sets the
 * entry and state and calls OnMissionInitialise. Start then skips missions that are already
 * complete; for the rest it tracks a start event and calls OnMissionStart. Each Update polls
 * isCompleted, which checks the stored state before the subclass OnIsCompleted. The first time
 * that is true it calls completeMission, and otherwise it calls OnMissionUpdate.
 */
using UnityEngine;
using pumpkin.tweener;
using pumpkin.core.text;

/**
 * 
 * Text Format
 * Mission target count:
 * {state.count}
 * {entry.targetCount}   
 * Ex Kill {state.count}/{entry.targetCount} Civilians 
 * 
 **/


// Handles the logic and execution for a mission event, when triggered,
// A mission have access to all actors , objects and level information helpful.

public class MissionBehaviour : PausableMonoBehaviour
{
	public MissionManagerBehaviour missionManager;
	public MissionEntryVO missionEntry;
	public MissionStateVO missionState;
	public bool m_Complete;
	public bool debugSkipNextObjective;
	
	void Start()
	{
		// Without an entry or a state, as when added outside instanceMission, the mission stays
		// inert; Update makes the same check.
		if (missionEntry == null || missionState == null) {
			return;	
		}
		m_Complete = isCompleted();
		if (!m_Complete) {
			pumpkin.analytics.Analytics.track(GameConstants.TRACK_MISSION_START, CoreApplication.Hash("missionId", missionEntry.name));
			OnMissionStart();
		}
	}

	public virtual void OnMissionInitialise()
	{
		
	}
	
	public virtual void OnMissionStart()
	{	
		
	}
	
	public virtual void OnMissionCompleted()
	{
		
	}
	
	public virtual bool OnIsCompleted()
	{
		return false;
	}
	
	public bool isCompleted()
	{
		if (missionState.completed) {
			return true;
		}
		return OnIsCompleted();
	}
	
	// Poll owner for mission completion.
	public void Update()
	{
		if (m_Complete) {
			return;	
		}
		
		if (missionEntry == null || missionState == null || !enabled) {
			return;
		}
		
		if (isCompleted()) {
			completeMission();
		} else {
			OnMissionUpdate();
		}
	}
	
	public virtual void OnMissionUpdate()
	{
		
	}
	
	/// <summary>
	/// Marks the state completed, registers with the manager once, then calls the subclass hook and
	/// tracks analytics; later calls return at once.
	/// </summary>
	public void completeMission()
	{
		if (m_Complete) {
			return;// only want to call once
		}
		m_Complete = true;
		missionState.setCompleted();		
		if (!missionManager.completedMissions.Contains(this)) {
			missionManager.completedMissions.Add(this);
		}	
		OnMissionCompleted();
		pumpkin.analytics.Analytics.track(GameConstants.TRACK_MISSION_COMPLETE, CoreApplication.Hash("missionId", missionEntry.name));
	}
	
	public void dev_failMission()
	{
		m_Complete = false;
	}
	
	public virtual void OnDebugGUI()
	{
		
	}
	
	public static string formatMissionDesc(MissionEntryVO entry, MissionStateVO state)
	{
		// Placeholders in the description are filled from state, entry, targetCount and count.
		if (string.IsNullOrEmpty(entry.description)) {
			return "No mission desc";
		}
		return Localization.t(entry.description, Tweener.Hash(
			"state", state, 
			"entry", entry, 
			"targetCount", entry.targetCount, 
			"count", state.count));
	}
	
	public override string ToString()
	{
		if (missionEntry != null && missionState != null) {
			return string.Format("MissionBehaviour[" + missionEntry.id + "](" + formatMissionDesc(missionEntry, missionState) + ")");
		}
		return base.ToString();
	}
	
	public void restartMission()
	{
		// Reloads the level that the HUD currently holds.
		CoreApplication.instance.loadLevel(HUD.instance.m_LevelInfo.unityLevelName, HUD.instance.m_LevelInfo);
		
	}
}
