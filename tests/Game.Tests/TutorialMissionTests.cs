using UnityEngine;
using Xunit;

public class TutorialMissionTests : MissionTest
{
	/// Runs frames until the HUD has shown text.
	void until(string text, int frames = 900)
	{
		for (int f = 0; f < frames && !seen.Contains(text); f++) run(1);
		Assert.True(seen.Contains(text), text + " not in " + string.Join("|", seen));
	}

	/// A key held for a frame, once the player may steer.
	void key(string axis, float v)
	{
		for (int f = 0; f < 300 && !SnakeController.instance.enabled; f++) run(1);
		EngineHost.SetAxis(axis, v);
		run(1);
		EngineHost.SetAxis(axis, 0);
	}

	static GameObject at(string name, Vector3 pos)
	{
		GameObject g = new GameObject(name);
		g.transform.position = pos;
		return g;
	}

	/// Runs frames until the head has come level with target on its way.
	void reach(GameObject target)
	{
		for (int f = 0; f < 300 && Vector3.Dot(target.transform.position - SnakeController.instance.currentHead.transform.position, SnakeController.instance.m_PlayerMoveVec) > 0; f++) run(1);
	}

	[Fact]
	public void TheTutorialWalksItsStepsFromTheFirstSwipeToTheExit()
	{
		LevelFixture.load("guzzleville_1_tut_1");
		Tutorial1Mission tut = Assert.IsType<Tutorial1Mission>(manager.activePrimaryMission);
		until(text("ID_TUT_HOWDY"));
		until(text("ID_TUT_SWIPELEFT"));
		// a wrong swipe first: the step starts over
		key("Horizontal", 1);
		until(text("ID_TUT_THE_OTHER_LEFT"));
		seen.Clear();
		until(text("ID_TUT_SWIPELEFT"));
		key("Horizontal", -1);
		until(text("ID_TUT_YEEHAW"));
		until(text("ID_TUT_SWIPE_RIGHT"));
		key("Horizontal", 1);
		until(text("ID_TUT_YESS"));
		until(text("ID_TUT_SWIPE_UP"));
		key("Vertical", 1);
		until(text("ID_TUT_THINGS_ARE_LOOKING_UP"));
		until(text("ID_TUT_SWIPE_DOWN"));
		key("Vertical", -1);
		until(text("ID_TUT_WOOOP"));
		until(text("ID_TUT_MOVE_TO_ITEM"));
		// right from the start the head runs into the item
		ZombieDroneBehaviour head = SnakeController.instance.currentHead;
		key("Horizontal", 1);
		until(text("ID_TUT_WHAT_THE"));
		until(text("ID_TUT_BRAINZ"));
		Assert.NotSame(head, SnakeController.instance.currentHead);
		head = SnakeController.instance.currentHead;
		until(text("ID_TUT_RIGHT_DOWN_LEFT"));
		// right, down, left: each swipe, made where the head has come level with the last green
		// arrow, reaches the next
		string[] turns = { "Horizontal", "Vertical", "Horizontal" };
		for (int i = 0; i < 3; i++)
		{
			key(turns[i], i == 0 ? 1 : -1);
			reach(GameObject.Find("TutMovebackTargetPickupTrigger_" + (i + 1)));
		}
		Assert.Contains(text("ID_TUT_SWIPE_DOWN_THEN_LEFT"), seen);
		until(text("ID_TUT_OH_YEAH"));
		until(text("ID_TUT_EATHUMAN"));
		Assert.Equal(GameConstants.PLAYERSPEED_NORMAL, SnakeController.instance.moveSpeed);
		// the humans it sends, each put in the lapping line's way as they come, eaten one by one
		key("Horizontal", -1);
		LevelExitBehaviour exit = null;
		for (int f = 1; f < 3000 && exit == null; f++)
		{
			run(1);
			LevelFixture.lap();
			if (f % 90 == 0 && GameDirector.instance.civilians.Count > 0) GameDirector.instance.civilians[0].transform.position = LevelFixture.ahead();
			exit = (LevelExitBehaviour)Object.FindObjectOfType(typeof(LevelExitBehaviour));
		}
		Assert.Same(tut, exit.completionMissionOnExit);
		foreach (string id in new[] { "ID_TUT_MMMMMMMMMMMMMM", "ID_TUT_MOREBRAINSTHEBETTER", "ID_TUT_2_MORE_TO_GO", "ID_TUT_LAST_ONE" })
			Assert.True(seen.Contains(text(id)), string.Join("|", seen));
		enter(exit, head, tut);
	}

	[Fact]
	public void BogShotsSpeakersTalkThenTheObjectiveIsSmashedAndTheExitOpens()
	{
		ObjectiveDestructableBehaviour bog = null;
		LevelFixture.load("guzzleville_3", () =>
		{
			// run as the skirmish screen plays the level
			CoreApplication.instance.currentLevelOptions = new CustomMapLevelInfoVO { mapLevelInfo = MapService.instance.findLevelById("guzzleville_3"), isSkirmish = true };
			GameObject speakers = at("intro_civ1", Vector3.zero);
			foreach (int n in new[] { 2, 8 })
				LevelFixture.civilian(new Vector3(n - 5, 0, 3), n).transform.parent = speakers.transform;
			bog = objective("bog", new Vector3(5, 0, -5));
		});
		BogShot1Mission shot = Assert.IsType<BogShot1Mission>(Assert.Single(manager.activeMissions));
		Assert.Same(bog, shot.BogObjective);
		shot.objectiveTargetTotal = GameDirector.instance.adjustedZombieCount + 3;
		until(text("ID_MISSION_BOGSHOT_INTROSPEECH_1"));
		until(text("ID_MISSION_BOGSHOT_INTROSPEECH_2"));
		ZombieDroneBehaviour head = LevelFixture.play();
		// the intro turned neither speaker
		Assert.NotNull(GameObject.Find(shot.char_1));
		Assert.NotNull(GameObject.Find(shot.char_2));
		key("Vertical", 1);
		LevelExitBehaviour exit = exitOpens(head, shot, true);
		Assert.True(bog.completed);
		Assert.Contains("MISSION COMPLETE", seen);
		enter(exit, head, shot);
	}

	static string text(string id)
	{
		return pumpkin.core.text.Localization.t(id);
	}
}
