/*
 * Starts a skirmish mission. It builds fresh SkirmishOptions with portals disabled, shows a
 * localized start speech above the snake head that names the round, and hands control to the base
 * class's MissionSkirmish coroutine.
 */
using System.Collections;
using UnityEngine;
using pumpkin.core.text;

public class Skirmish1Mission : BaseObjectiveMissionBehaviour
{
    override public void OnMissionStart()
    {                
        SkirmishOptions skirmishOptions = new SkirmishOptions();
        skirmishOptions.enabledPortals = false;
        // roundId is incremented before the speech is built, so the localized message gets the
        // incremented value and not the options' default.
        skirmishOptions.roundId++;
        addSnakeHeadSpeechWithTimeout(Localization.t("ID_MISSION_SKIRMISH_START", Localization.Hash("roundNum", skirmishOptions.roundId)), 5, TutSfxConfirm.SpeechPop);
        StartCoroutine( MissionSkirmish( skirmishOptions ) );
    }
    
    IEnumerator CoTest()
    {
        while( true )
        {
            yield return 0;
        }
    }
    
}
