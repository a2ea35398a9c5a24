/*
 * Counts every civilian kill toward a mission target, with no filter on which civilian. Init
 * copies targetCount from missionEntry and subscribes onKill. Each event raises m_Count, copies it
 * into missionState.count and shows progress. The listener is removed on completion and in
 * OnDestroy.
 */
using pumpkin.events;

public class KillXCiviliansMission : MissionBehaviour
{
    protected int m_Count;

    public int targetCount = 1;

    public KillXCiviliansMission()
    {
    }

    void OnDestroy()
    {
        if (SnakeController.instance)
            SnakeController.instance.eventDispatcher.removeEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, onKill);
    }

    public override void OnMissionInitialise()
    {
        // This overwrites the default of 1, so a value set on the field beforehand is lost once
        // the mission initialises.
        targetCount = missionEntry.targetCount;
        SnakeController.instance.eventDispatcher.addEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, onKill);
    }

    /// <summary>
    /// Each kill event adds one, and the event's contents are not read.
    /// </summary>
    public void onKill(CEvent e)
    {
        m_Count++;
        missionState.count = m_Count;
        HUD.instance.addGenericConfirmText(formatMissionDesc(missionEntry, missionState), UnityEngine.Color.yellow, 1.0f, HUD.ConfirmPriority.Normal);
    }

    // mission api
    public override bool OnIsCompleted()
    {
        return missionState.count >= targetCount;
    }

    public override void OnMissionCompleted()
    {
        HUD.instance.addGenericConfirmText("COMPLETED: " + formatMissionDesc(missionEntry, missionState), UnityEngine.Color.yellow, 1.0f, HUD.ConfirmPriority.Normal);

        if (SnakeController.instance)
            SnakeController.instance.eventDispatcher.removeEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, onKill);
    }

}
