/*
 * Counts destroyed objects of one type toward a mission target. OnMissionInitialise copies
 * targetCount from missionEntry and subscribes onDestroyObject to the SnakeController dispatcher.
 * Each matching event raises m_Count, copies it into missionState.count and shows progress on the
 * HUD. Completion removes the listener, and OnDestroy removes it as well if
 * SnakeController.instance still tests true.
 */
using pumpkin.events;

public class DestroyXObjectsMission : MissionBehaviour
{
    protected int m_Count;

    public string objectType = "hay";
    public int targetCount = 1;

    public DestroyXObjectsMission()
    {
    }

    void OnDestroy()
    {
        if (SnakeController.instance)
            SnakeController.instance.eventDispatcher.removeEventListener(DestroyObjectEvent.DESTROY_OBJECT_EVENT, onDestroyObject);
    }

    public override void OnMissionInitialise()
    {
        targetCount = missionEntry.targetCount;
        SnakeController.instance.eventDispatcher.addEventListener(DestroyObjectEvent.DESTROY_OBJECT_EVENT, onDestroyObject);
    }

    public void onDestroyObject(CEvent e)
    {
        DestroyObjectEvent evt = e as DestroyObjectEvent;

        // This is an exact, case-sensitive match against the event's destoryedObjectType.
        if (objectType == evt.destoryedObjectType)
        {
            m_Count++;
            missionState.count = m_Count;
            HUD.instance.addGenericConfirmText(formatMissionDesc(missionEntry, missionState), UnityEngine.Color.yellow, 1.0f, HUD.ConfirmPriority.Normal);
        }
    }

    // mission api
    public override bool OnIsCompleted()
    {
        // The mission is done once the count reaches the target, and a targetCount of 0 or less
        // from missionEntry counts as done at once.
        return missionState.count >= targetCount;
    }

    public override void OnMissionCompleted()
    {
        HUD.instance.addGenericConfirmText("COMPLETED: " + formatMissionDesc(missionEntry, missionState), UnityEngine.Color.yellow, 1.0f, HUD.ConfirmPriority.Normal);

        if (SnakeController.instance)
            SnakeController.instance.eventDispatcher.removeEventListener(DestroyObjectEvent.DESTROY_OBJECT_EVENT, onDestroyObject);
    }

}
