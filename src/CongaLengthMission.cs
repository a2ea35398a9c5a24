/*
 * Mission that completes once the GameDirector's adjusted zombie count reaches targetCount. It
 * copies the target from the mission entry on initialisation. It listens for kill-civilian events
 * on the snake's dispatcher to copy that count into the mission state and show progress. It
 * removes the listener on completion or destruction.
 */
using UnityEngine;

public class CongaLengthMission : MissionBehaviour
{
	protected int m_Count;
	public int targetCount = 1;
	
	void OnDestroy()
	{
		if (SnakeController.instance) {
			SnakeController.instance.eventDispatcher.removeEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, onKill);
		}
	}
	
	public override void OnMissionInitialise()
	{
		targetCount = missionEntry.targetCount;
		SnakeController.instance.eventDispatcher.addEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, onKill);
	}
	
	public void onKill(pumpkin.events.CEvent e)
	{	
		var k = e as KillCivilianEvent;
		if (!SnakeController.instance) {
			return;
		}
		// Ignores events where the adjusted count has dropped below the last recorded value.
		if (m_Count > GameDirector.instance.adjustedZombieCount) {
			return;
		}
		m_Count = GameDirector.instance.adjustedZombieCount;
		missionState.count = m_Count;
		
		HUD.instance.addGenericConfirmText(MissionBehaviour.formatMissionDesc(missionEntry, missionState), Color.yellow);
	}
	
	public override bool OnIsCompleted ()
	{
		return missionState.count >= targetCount;
	}
	
	public override void OnMissionCompleted()
	{
		HUD.instance.addGenericConfirmText("COMPLETED: " + MissionBehaviour.formatMissionDesc(missionEntry, missionState), Color.yellow);
		if (SnakeController.instance) {
			SnakeController.instance.eventDispatcher.removeEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, onKill);
		}
	}
}
