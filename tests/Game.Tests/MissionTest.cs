using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using Xunit;

/// Base of the mission tests: plays a level as the player would and records what its HUD showed.
public abstract class MissionTest : GameTest
{
	protected MissionManagerBehaviour manager { get { return MissionManagerBehaviour.instance; } }

	/// Loads the level (extras adds its placed objects) and plays until the head moves.
	protected static ZombieDroneBehaviour play(string levelId, Action extras = null)
	{
		LevelFixture.load(levelId, extras);
		return go();
	}

	/// Plays until the player has control and sets the line moving up.
	protected static ZombieDroneBehaviour go()
	{
		ZombieDroneBehaviour head = LevelFixture.play();
		LevelFixture.key("Vertical", 1);
		return head;
	}

	/// The mission of that class the level added.
	protected T levelMission<T>() where T : MissionBehaviour
	{
		return (T)manager.activeMissions.Find(m => m is T);
	}

	/// What the HUD showed while frames ran: confirm messages, the speech bubble, objective bar counts ("bar N").
	protected readonly List<string> seen = new List<string>();

	void see(string t)
	{
		if (t != null && !seen.Contains(t)) seen.Add(t);
	}

	protected void run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.RunFrame();
			foreach (HUD.ConfirmQueueEntry e in HUD.instance.confirmQueue) see(e.mc.getChildByName<TextField>("txt").text);
			if (NarritiveSpeechBehaviour.g_confirmation && NarritiveSpeechBehaviour.g_confirmation.enabled) see(NarritiveSpeechBehaviour.g_confirmation.txtField.text);
			DisplayObjectContainer c = HUD.instance.screenMc.getChildByName<MovieClip>("mode_container");
			if (c.numChildren > 0) see("bar " + ((MovieClip)c.getChildAt(c.numChildren - 1)).getChildByName<TextField>("txt_count").text);
		}
	}

	/// Runs frames with the line lapping clear of the walls.
	protected void lapping(int frames)
	{
		for (int f = 0; f < frames; f++)
		{
			run(1);
			LevelFixture.lap();
		}
	}

	/// Runs frames with the line lapping, a civilian in the head's way each 10th, until done holds.
	protected void eatUntil(ZombieDroneBehaviour head, Func<bool> done, int frames = 3000)
	{
		for (int f = 0; f < frames && !done(); f++)
		{
			run(1);
			LevelFixture.lap();
			if (f % 10 == 0 && GameDirector.instance.civilians.Count > 0) GameDirector.instance.civilians[0].transform.position = LevelFixture.ahead();
		}
		Assert.True(done(), string.Join("|", seen));
	}

	/// Runs frames (eatUntil) until the mission's exit portal opens; returns it. While smashing, each
	/// objective that has become the target stands in the head's way each 30th frame.
	protected LevelExitBehaviour exitOpens(ZombieDroneBehaviour head, MissionBehaviour mission, bool smashing = false)
	{
		LevelExitBehaviour exit = null;
		int frame = 0;
		eatUntil(head, () =>
		{
			if (smashing && frame++ % 30 == 0)
				foreach (ObjectiveDestructableBehaviour o in (ObjectiveDestructableBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(ObjectiveDestructableBehaviour)))
					if (o.isObjectiveAvailable && !o.completed) o.transform.position = LevelFixture.ahead(1.2f);
			foreach (LevelExitBehaviour e in (LevelExitBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(LevelExitBehaviour)))
				if (e.isOpen && e.completionMissionOnExit == mission) exit = e;
			return exit != null;
		});
		return exit;
	}

	/// The head enters the exit portal, put in its way: that completes the mission.
	protected void enter(LevelExitBehaviour exit, ZombieDroneBehaviour head, MissionBehaviour mission)
	{
		Assert.False(mission.missionState.completed);
		exit.transform.position = LevelFixture.ahead(1.2f);
		for (int f = 0; f < 30 && !mission.missionState.completed; f++) run(1);
		Assert.True(mission.missionState.completed);
		Assert.Contains(mission, manager.completedMissions);
	}

	/// Runs frames until the mission's exit portal opens; the head then enters it.
	protected void enterExit(ZombieDroneBehaviour head, MissionBehaviour mission)
	{
		enter(exitOpens(head, mission), head, mission);
	}

	/// A child object of parent, where the parent stands.
	protected static GameObject child(GameObject parent, string name)
	{
		GameObject c = new GameObject(name);
		c.transform.parent = parent.transform;
		c.transform.position = parent.transform.position;
		return c;
	}

	/// A child of parent drawn by a T clip.
	protected static GameObject gfx<T>(GameObject parent, string name = "gfx") where T : Component
	{
		GameObject g = child(parent, name);
		g.AddComponent<MeshRenderer>();
		g.AddComponent<T>();
		return g;
	}

	/// A destructable objective of the level: smashed by one hit of the head once it is the target.
	protected static ObjectiveDestructableBehaviour objective(string name, Vector3 pos)
	{
		GameObject o = LevelFixture.placed(name, "Destructable", pos);
		gfx<MovieClipBehaviour>(o);
		ObjectiveDestructableBehaviour d = o.AddComponent<ObjectiveDestructableBehaviour>();
		d.requiredAttacks = 1;
		d.hudIcon = "icon_" + name;
		d.hudObjectiveProgressDesc = "Smash " + name;
		return d;
	}
}
