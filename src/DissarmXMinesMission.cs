/*
 * Tracks disarmed mines by polling HUD.instance.m_MinesDissarmed on each update rather than
 * listening for an event. m_Count starts from the saved missionState.count, so earlier progress
 * carries over. Once m_Complete is set, updates stop counting.
 */
using pumpkin.events;

public class DissarmXMinesMission : MissionBehaviour
{
    public int m_Count;
    public int targetCount = 1;

    protected int m_LastItemCount;
    protected float m_LastHudUpdate;
    /// <summary>
    /// -1 is below any real count, so the first change always passes the "changed since last shown"
    /// test.
    /// </summary>
    protected int m_ProgressCount = -1;

    public DissarmXMinesMission()
    {
    }

    public override void OnMissionInitialise()
    {
        targetCount = missionEntry.targetCount;
        m_Count = missionState.count;
    }

    public override void OnDebugGUI()
    {
        if (UnityEngine.GUILayout.Button("Mine Inc"))
        {
            HUD.instance.m_MinesDissarmed++;
        }
    }

    public override void OnMissionUpdate()
    {
        if (m_Complete)
            return;

        int newitemCount = HUD.instance.m_MinesDissarmed;

        // For example, a saved count of 2 with m_LastItemCount 0 and a HUD total of 3 gives
        // m_Count 5, and a later total of 4 gives 6.
        if (newitemCount > m_LastItemCount)
        {
            // The rise in the HUD total is added to the saved count.
            m_Count = missionState.count = m_Count + (newitemCount - m_LastItemCount);
            m_LastItemCount = newitemCount;

            // we only clog the hud up with progress updates under certain conditions
            if (GameConfigVO.instance.enableMissionHudProgress && UnityEngine.Time.time - m_LastHudUpdate > 1.0f && m_ProgressCount != m_Count)
            {
                m_ProgressCount = m_Count;
                HUD.instance.addGenericConfirmText(formatMissionDesc(missionEntry, missionState), UnityEngine.Color.yellow, 1.0f, HUD.ConfirmPriority.Normal);
                m_LastHudUpdate = UnityEngine.Time.time;
            }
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
    }
}
