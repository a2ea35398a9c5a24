/*
 * Counts collected pickups of one type by polling HUD.instance.m_PickupsCollected, treating the
 * list as append-only. m_Count starts from the saved missionState.count. Each update scans only
 * the entries added since the last poll and adds the matches. When enabled, it shows the new count
 * on the HUD at most once a second.
 */
using pumpkin.events;
using System.Collections.Generic;

public class PickupXObjectsMission : MissionBehaviour
{
    protected int m_Count;

    public string objectType = "can_1";
    public int targetCount = 1;

    protected int m_LastItemCount;
    protected float m_LastHudUpdate;
    protected int m_ProgressCount = -1;

    public PickupXObjectsMission()
    {
    }

    public override void OnMissionInitialise()
    {
        targetCount = missionEntry.targetCount;
        m_Count = missionState.count;
    }

    /// <summary>
    /// The debug button appends objectType to the HUD list, and the next update counts it like a
    /// real pickup.
    /// </summary>
    public override void OnDebugGUI()
    {
        if (UnityEngine.GUILayout.Button("Pickup Inc '" + objectType + "'"))
        {
            HUD.instance.m_PickupsCollected.Add(objectType);
        }
    }

    public override void OnMissionUpdate()
    {
        if (m_Complete)
            return;

        List<string> pickupsCollected = HUD.instance.m_PickupsCollected;
        int newitemCount = pickupsCollected.Count;

        if (newitemCount > m_LastItemCount)
        {
            // For example, with m_LastItemCount 2 and new entries "can_1", "hay", "can_1" at
            // indices 2 to 4, m_Count rises by 2 and m_LastItemCount becomes 5.
            for (int i = m_LastItemCount; i < newitemCount; i++)
            {
                if (objectType == pickupsCollected[i])
                    m_Count++;
            }

            missionState.count = m_Count;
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
