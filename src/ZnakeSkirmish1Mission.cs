using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.core.text;

// Basic loading and values validation class for missions on class and gui level.
public class ZnakeSkirmish1Mission : BaseObjectiveMissionBehaviour
{
	/// <summary>
	/// After pickup has loaded set this ready to go
	/// </summary>
	public bool ready = false;

	// base functions
	public ZnakeSkirmish1Mission()
	{

	}

	public override IEnumerator OnObjectiveMissionMain()
	{
		// Polls every 0.1s until ready is set from outside.
		while (!ready)
		{
			yield return new WaitForSeconds(0.1f);

		}
		// trigger base main
		StartCoroutine(base.OnObjectiveMissionMain());
	}

	public override void OnMissionStart()
	{
		// do opening comment
		SkirmishOptions skirmishOptions = new SkirmishOptions();

		skirmishOptions.enabledPortals = false;
		// Fresh options each start, so roundId is always its default plus one.
		skirmishOptions.roundId++;


		string comment = Localization.t("ID_MISSION_SKIRMISH_START", Localization.Hash(new object[]
		{
						"roundNum",
						skirmishOptions.roundId
		}));
		addSnakeHeadSpeechWithTimeout(comment, 5f, TutSfxConfirm.SpeechPop);

		StartCoroutine(MissionSkirmish(skirmishOptions));
	}

}
