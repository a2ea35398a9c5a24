/*
 * Runs a scripted exchange between two civilians before the objective mission.
 * OnObjectiveMissionInit zeroes m_InitialCivilians, adds both speakers to the intro's ignore list
 * and finds the ObjectiveDestructableBehaviour. If there is one, it freezes the civilians and
 * turns both speakers toward it. OnMissionCivilianIntro then plays one line from each speaker with
 * waits between them, clears narrative speech and lets every civilian move again.
 */
using System.Collections;
using System.Collections.Generic;

public class BogShot1Mission : SingleDestructableCollection
{
    public ObjectiveDestructableBehaviour BogObjective;

    /// <summary>
    /// These are hierarchy paths for GameObject.Find, so renaming or moving either object in the
    /// scene makes Find return null.
    /// </summary>
    public string char_1 = "intro_civ1/civi_2";
    public string char_2 = "intro_civ1/civi_8";

    public BogShot1Mission()
    {
    }

    public override void OnObjectiveMissionInit()
    {
        m_InitialCivilians = 0;
        m_Intro.introIgnoreCivilians.Add(UnityEngine.GameObject.Find(char_1));
        m_Intro.introIgnoreCivilians.Add(UnityEngine.GameObject.Find(char_2));
        BogObjective = (ObjectiveDestructableBehaviour)UnityEngine.Object.FindObjectOfType(typeof(ObjectiveDestructableBehaviour));
        // Without an objective in the scene the freeze and look-at setup is skipped; the intro
        // then skips its look-at calls too.
        if (BogObjective ==null) return;
        setAllCivsCanMove(false,new string[]{char_1, char_2},true);
        civLookAtObject(char_1,BogObjective.name, true);
        civLookAtObject(char_2, BogObjective.name, true);

    }

    public override IEnumerator OnMissionCivilianIntro()
    {
        if (BogObjective != null)
        {
            civLookAtObject(char_1, BogObjective.name, true);
            civLookAtObject(char_2, BogObjective.name, true);
        }

        yield return StartCoroutine(WaitOrSkip(2.0f, 0.1f, 1.0f));

        // Each line passes the other speaker's name as npcSay's last argument, where other
        // missions pass NPCSAY_LOOKAT_CAMERA.
        npcSay(char_2, "ID_MISSION_BOGSHOT_INTROSPEECH_1", true, char_1);

        yield return StartCoroutine(WaitOrSkip(2.0f, 0.1f, 1.0f));
        npcSay(char_1, "ID_MISSION_BOGSHOT_INTROSPEECH_2", true, char_2);
        yield return StartCoroutine(WaitOrSkip(2.0f, 0.1f, 1.0f));

        // This repeats the opening turn toward the objective and is null-checked for the same
        // reason.
        if (BogObjective != null)
        {
            civLookAtObject(char_1, BogObjective.name, true);
            civLookAtObject(char_2, BogObjective.name, true);
        }

        NarritiveSpeechBehaviour.removeAll();
        setAllCivsCanMove(true, null, true);
    }
}
