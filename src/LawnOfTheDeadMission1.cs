/*
 * Adds a spoken intro by two soldiers on top of SingleCivilianWaveMissionWithMillitary. Init runs
 * the base setup first and then overrides it: no initial civilians, narr_soldier_1 as the intro's
 * target civilian and narr_soldier_2 ignored. The intro waits a second, freezes civilians, plays
 * one line from each soldier toward the camera and releases them.
 */
using System.Collections;
using System.Collections.Generic;

public class LawnOfTheDeadMission1 : SingleCivilianWaveMissionWithMillitary
{
    public LawnOfTheDeadMission1()
    {
    }

    public override void OnObjectiveMissionInit()
    {
        base.OnObjectiveMissionInit();

        m_InitialCivilians = 0;
        m_Intro.targetCivilian = UnityEngine.GameObject.Find("narr_soldier_1");
        m_Intro.introIgnoreCivilians.Add(UnityEngine.GameObject.Find("narr_soldier_2"));
    }

    public override IEnumerator OnMissionCivilianIntro()
    {
        UnityEngine.Debug.Log("OnMissionCivilianIntro");

        yield return StartCoroutine(WaitOrSkip(1.0f, 0.1f, 1.0f));
        setAllCivsCanMove(false, new string[]{ "narr_soldier_1", "narr_soldier_2"}, true);

        npcSay("narr_soldier_1", "ID_MISSION_LAWNOFTHEDEAD_INTROSPEECH_1", true, NPCSAY_LOOKAT_CAMERA);
        yield return StartCoroutine(WaitOrSkip(2.0f, 0.1f, 1.0f));

        npcSay("narr_soldier_2", "ID_MISSION_LAWNOFTHEDEAD_INTROSPEECH_2", true, NPCSAY_LOOKAT_CAMERA);
        yield return StartCoroutine(WaitOrSkip(2.0f, 0.1f, 1.0f));

        setAllCivsCanMove(true, null, true);
    }
}
