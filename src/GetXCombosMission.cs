/*
 * Counts combos of one exact length toward a mission target. Init copies targetCount from
 * missionEntry and subscribes onCombo to the SnakeController dispatcher. Matching events raise
 * m_Count, copy it into missionState.count and show progress. The listener is removed on
 * completion and again in OnDestroy.
 */
using pumpkin.events;

public class GetXCombosMission : MissionBehaviour
{
    public int m_Count;


    public int comboCount = 2;
    public int targetCount = 1;

    public GetXCombosMission()
    {
    }

    void OnDestroy()
    {
        if (SnakeController.instance)
            SnakeController.instance.eventDispatcher.removeEventListener(ComboEvent.COMBO_EVENT, onCombo);
    }

    public override void OnMissionInitialise()
    {
        targetCount = missionEntry.targetCount;
        SnakeController.instance.eventDispatcher.addEventListener(ComboEvent.COMBO_EVENT, onCombo);
    }

    public void onCombo(CEvent e)
    {
        ComboEvent comboEvent = e as ComboEvent;

        // This is exact equality, so with comboCount 2 a combo reported as 3 does not count.
        if (comboCount == comboEvent.comboCount)
        {
            m_Count++;
            missionState.count = m_Count;
            HUD.instance.addGenericConfirmText(formatMissionDesc(missionEntry, missionState), UnityEngine.Color.yellow, 1.0f, HUD.ConfirmPriority.Normal);
        }
    }

    // mission api
    public override bool OnIsCompleted()
    {
        // A targetCount of 0 or less counts as done at once.
        return missionState.count >= targetCount;
    }

    public override void OnMissionCompleted()
    {
        HUD.instance.addGenericConfirmText("COMPLETED: " + formatMissionDesc(missionEntry, missionState), UnityEngine.Color.yellow, 1.0f, HUD.ConfirmPriority.Normal);

        if (SnakeController.instance)
            SnakeController.instance.eventDispatcher.removeEventListener(ComboEvent.COMBO_EVENT, onCombo);
    }
}
