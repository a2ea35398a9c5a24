/*
 * Sets up a short intro in which two named civilians each speak one line toward the camera. Init
 * zeroes m_InitialCivilians and puts both on the intro's ignore list. The intro coroutine freezes
 * civilians, plays the two lines with waits between them, then lets every civilian move again.
 */
using System.Collections;
using System.Collections.Generic;

public class FatCampMission1 : SingleDestructableCollection
{
    public FatCampMission1()
    {
    }

    public override void OnObjectiveMissionInit()
    {
        m_InitialCivilians = 0;
        m_Intro.introIgnoreCivilians.Add(UnityEngine.GameObject.Find("civi_2_a"));
        m_Intro.introIgnoreCivilians.Add(UnityEngine.GameObject.Find("civi_9_b"));
    }

    public override IEnumerator OnMissionCivilianIntro()
    {
        setAllCivsCanMove(false, new string[]{ "civi_2_a", "civi_9_b" }, true);

        npcSay("civi_2_a", "ID_MISSION_FATCAMP_TWINCKYSPEECH_1", true, NPCSAY_LOOKAT_CAMERA);
        yield return StartCoroutine(WaitOrSkip(2.0f, 0.1f, 1.0f));

        npcSay("civi_9_b", "ID_MISSION_FATCAMP_TWINCKYSPEECH_2", true, NPCSAY_LOOKAT_CAMERA);
        yield return StartCoroutine(WaitOrSkip(2.0f, 0.1f, 1.0f));

        setAllCivsCanMove(true, null, true);
    }
}
