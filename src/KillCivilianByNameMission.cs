/*
 * Counts kills of civilians with one given name toward a mission target. OnMissionInitialise
 * copies targetCount from missionEntry and subscribes onKill to KILL_CIVILIAN_EVENT on the
 * SnakeController dispatcher. Matching kills raise m_Count, copy it into missionState.count and
 * show progress on the HUD. The listener is removed on completion, and again in OnDestroy if
 * SnakeController.instance still tests true.
 */
using pumpkin.events;

public class KillCivilianByNameMission : MissionBehaviour
{
    protected int m_Count;

    public string targetName = "john doh!";
    public int targetCount = 1;

    public KillCivilianByNameMission()
    {
    }

    void OnDestroy()
    {
        if (SnakeController.instance)
            SnakeController.instance.eventDispatcher.removeEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, onKill);
    }

    public override void OnMissionInitialise()
    {
        targetCount = missionEntry.targetCount;
        SnakeController.instance.eventDispatcher.addEventListener(KillCivilianEvent.KILL_CIVILIAN_EVENT, onKill);
    }

    public void onKill(CEvent e)
    {
        KillCivilianEvent evt = e as KillCivilianEvent;

        // This is an exact, case-sensitive match on the event's npcName.
        if (evt.npcName == targetName)
        {
            m_Count++;
            missionState.count = m_Count;
            HUD.instance.addGenericConfirmText(formatMissionDesc(missionEntry, missionState), UnityEngine.Color.yellow, 1.0f, HUD.ConfirmPriority.Normal);
        }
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
