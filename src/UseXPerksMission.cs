/*
 * Counts uses of one named perk toward a mission target. Init copies targetCount from missionEntry
 * and subscribes onUsePerk to USE_PERK_EVENT on the SnakeController dispatcher. Each matching use
 * raises m_Count, copies it into missionState.count and shows progress on the HUD. The listener is
 * removed when the mission completes and in OnDestroy.
 */
using pumpkin.events;

public class UseXPerksMission : MissionBehaviour
{
    protected int m_Count;

    public string perkName = "undefined";
    public int targetCount = 1;

    public UseXPerksMission()
    {
    }

    void OnDestroy()
    {
        if (SnakeController.instance)
            SnakeController.instance.eventDispatcher.removeEventListener(UsePerkEvent.USE_PERK_EVENT, onUsePerk);
    }

    public override void OnMissionInitialise()
    {
        targetCount = missionEntry.targetCount;
        SnakeController.instance.eventDispatcher.addEventListener(UsePerkEvent.USE_PERK_EVENT, onUsePerk);
    }

    public void onUsePerk(CEvent e)
    {
        UsePerkEvent evt = e as UsePerkEvent;

        // Matches on the name of the perk's store item, so with the default "undefined" only an
        // item of exactly that name counts.
        if (evt.perk.storeItem.name == perkName)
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
            SnakeController.instance.eventDispatcher.removeEventListener(UsePerkEvent.USE_PERK_EVENT, onUsePerk);

    }
}
