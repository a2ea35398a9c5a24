/*
 * Runs the end-boss fight as one coroutine in three phases. OnObjectiveMissionInit finds the
 * TankBossBehaviour once, and every later coroutine uses it. OnDoObjectives first drives the boss
 * between waypoints and firing bursts while a parallel coroutine mirrors its damage on a bar. Once
 * damage nears the total, the boss runs faster on a loop until boss.nakedGuy appears and
 * completes. Pickups are then scattered, the exit opens, and the mission waits for GameDirector's
 * civilian list to empty. Most loops hold in PauseManager.waitPaused while the game is paused.
 */
using System;
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using pumpkin.tweener;
using System.Collections;
using System.Collections.Generic;

public class EndBossMission1 : BaseObjectiveMissionBehaviour
{
    TankBossBehaviour boss;

    public EndBossMission1()
    {
    }

    public override void OnObjectiveMissionInit()
    {
        base.OnObjectiveMissionInit();

        boss = (TankBossBehaviour)FindObjectOfType(typeof(TankBossBehaviour));
    }

    /// <summary>
    /// Only logs and ends at once, so this mission has no civilian intro.
    /// </summary>
    public override IEnumerator OnMissionCivilianIntro()
    {
        Debug.Log("OnMissionCivilianIntro");
        yield break;
    }

    public override IEnumerator OnDoObjectives()
    {
        HUD.HUDObjectiveProgressBar progressBar = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_BRAIN, HUD.HUDObjectiveProgressBarType.Zombie, true);
        progressBar.setDesc("DESTROY THE TANK");
        // The updater is started by name because Unity's StopCoroutine(string) only stops
        // coroutines started with that string, and that is how it is ended once boss.nakedGuy
        // appears.
        StartCoroutine("OnBossDamageUpdater", progressBar);

        boss.looping = false;

        while(true)
        {
            yield return null;
            if (PauseManager.g_GamePaused)
                yield return StartCoroutine(PauseManager.waitPaused());

            boss.nextWaypoint();
            while (boss.moving)
            {
                yield return null;
                if (PauseManager.g_GamePaused)
                    yield return StartCoroutine(PauseManager.waitPaused());
            }

            // Random.Range with ints excludes the upper bound, so each burst passes 2, 3 or 4.
            yield return StartCoroutine(boss.FireTankLoop(UnityEngine.Random.Range(2, 5), 1.0f));
            yield return new WaitForSeconds(2.0f);

            // check if we need to break out of phase 1 into the last phase
            if (boss.damage >= boss.totalDamage - 30)
            {
                // For example, with totalDamage 200 phase one ends once damage reaches 170.
                boss.panic();
                break;
            }

            // Each cycle that does not end the phase calls PlaceHumansCo before the next waypoint.
            yield return StartCoroutine(m_LevelBuilder.PlaceHumansCo(null, 1, true, true));
        }



        // to taking boss civ
        progressBar.close();

        // force bar to 0
        boss.damage = boss.totalDamage - 1;
        boss.nextWaypoint();
        // From here the boss moves 1.5 times faster and loops its waypoints until boss.nakedGuy is
        // set.
        boss.speed *= 1.5f;
        boss.looping = true;

        while (true)
        {
            yield return null;
            if (PauseManager.g_GamePaused)
                yield return StartCoroutine(PauseManager.waitPaused());

            if (boss.nakedGuy)
                break;
        }

        StopCoroutine("OnBossDamageUpdater");
        yield return new WaitForSeconds(3.0f);

        // wait until he's completed
        while (!boss.nakedGuy.completed)
        {
            yield return null;
            if (PauseManager.g_GamePaused)
                yield return StartCoroutine(PauseManager.waitPaused());
        }
        yield return new WaitForSeconds(3.0f);

        addSnakeHeadSpeechWithTimeout("ID_BOSS_KERNAL_BRAINS", 4.0f, TutSfxConfirm.SpeechPop);
        yield return new WaitForSeconds(3.0f);

        addSnakeHeadSpeechWithTimeout("ID_BOSS_BOSS_END_SHEECH", 7.0f, TutSfxConfirm.SpeechPop);

        // This coroutine is started without a yield, so the 50 pickups, spawned half a second
        // apart, keep arriving for about 25 seconds while the rest of the coroutine goes on.
        StartCoroutine(SpawnPickups(50));

        yield return new WaitForSeconds(2.0f);
        SkirmishOptions spawnoptions = new SkirmishOptions();
        StartCoroutine(OpenExitDoor(spawnoptions));

        progressBar = HUD.instance.addObjectiveProgressBar(GameConstants.PROGRESS_ICON_BRAIN, HUD.HUDObjectiveProgressBarType.Zombie, true);

        progressBar.setDesc("ID_MISSION_SINGLEDESTRUCTCOLLECT_GUZZLE_REMAINING_HUMANS");

        // The civilian count at this moment becomes the bar's reference total, and each cycle
        // sends the live count against it.
        int remainTarget = GameDirector.instance.civilians.Count;

        while (true)
        {
            yield return null;

            if (PauseManager.g_GamePaused)
                yield return StartCoroutine(PauseManager.waitPaused());

            yield return new WaitForSeconds(0.5f);
            int civTotal = GameDirector.instance.civilians.Count;
            progressBar.setWaveProgress(civTotal, remainTarget, 1.0f);

            if (civTotal <= 0 || debugSkipNextObjective)
            {
                HUD.instance.addGenericConfirmText("ID_MISSION_SINGLEDESTRUCTCOLLECT_LEVEL_COMPLETE", UnityEngine.Color.green, 2.0f, HUD.ConfirmPriority.Normal);
                break;
            }

            // The last-survivor prompt fires only when one civilian is left and
            // getlastProgressSpeechTimeSince reports more than 10 seconds.
            if (civTotal <= 1 && getlastProgressSpeechTimeSince() > 10.0f)
            {
                HUD.instance.addGenericConfirmText("ID_MISSION_SINGLEDESTRUCTCOLLECT_LAST_SURVIOUR", UnityEngine.Color.yellow, 2.0f, HUD.ConfirmPriority.Normal);
                addSnakeHeadProgressSpeech("ID_MISSION_SINGLEDESTRUCTCOLLECT_LAST_SURVIOUR");
            }
        }

        progressBar.close();
        HUD.instance.clearObjectiveItemProgressHint();
    }

    /// <summary>
    /// Adds "end_boss_spawn" to the active pickup selectors, then spawns amt pickups half a second
    /// apart. Each one starts at a random point at y = 0 inside the level builder's bounds
    /// restriction, with a target 1.5 to 2 units away at a random integer angle from 0 to 359.
    /// </summary>
    public IEnumerator SpawnPickups(int amt)
    {
        MissionManagerBehaviour.instance.activePickupSelectors.Add("end_boss_spawn");

        for (int i = 0; i < amt; i++)
        {
            Bounds b = VeryBasicLevelBuilderBehaviour.instance.m_BoundsRestriction;
            Vector3 p = b.min;
            Vector3 pos = new Vector3(UnityEngine.Random.Range(p.x, b.max.x), 0.0f, UnityEngine.Random.Range(b.min.z, b.max.z));



            // we don't want two pickups spawned on top of eachother but still want to use the same spawn system
            float spawnDist = UnityEngine.Random.Range(1.5f, 2.0f);
            pumpkin.geom.Angle a = new pumpkin.geom.Angle(UnityEngine.Random.Range(0, 360));
            Vector3 randProjected = a.projectPointVector3XZ(spawnDist);
            Vector3 targetSpawnPos = pos + randProjected;

            PickupBehaviour.spawnRandomPickupAtPos(pos,targetSpawnPos, "end_boss_spawn");

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Pushes boss damage against the total to the bar every half second and has no exit of its
    /// own, so it ends only when stopped by name.
    /// </summary>
    public IEnumerator OnBossDamageUpdater(HUD.HUDObjectiveProgressBar progressBar)
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            progressBar.setWaveProgress(boss.damage, boss.totalDamage, 1);
        }
    }
}
