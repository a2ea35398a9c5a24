/*
 * Turns gameplay counts into Steam achievement unlocks. gameStart subscribes to the snake's
 * destroy-object events and starts a reporting coroutine; the notify methods and that event
 * handler increment counters in the player progress data and queue each new count as a percentage.
 * The coroutine shares the queue with those producers and takes one item from it every half
 * second. It unlocks the achievement only when that item has reached 100 percent. gameEnd removes
 * the event listener but leaves the reporter running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;

using Steamworks;

public class AchievementManager : MonoBehaviour
{
	public static AchievementManager instance;

	public List<AchievementQueueItem> achievementQueue = new List<AchievementQueueItem>();

	void Awake()
	{
		instance = this;
	}
	
	public class AchievementQueueItem
	{
		public AchievementQueueItem(string name, float progress, float total)
		{
			this.name = name;
			this.progress = progress;
			this.total = total;
		}
		
		public string name;
		public float progress;
		public float total;
	}

	public void gameStart()
	{
		if (SnakeController.instance)
		{
			SnakeController.instance.eventDispatcher.addEventListener(DestroyObjectEvent.DESTROY_OBJECT_EVENT, onDestroyObject);
		}

		// Stopping first means repeated gameStart calls leave a single reporter running instead of
		// several draining the same queue.
		StopAllCoroutines();
		StartCoroutine(CoReporter());
	}

	public void gameEnd()
	{
		if (SnakeController.instance)
		{
			SnakeController.instance.eventDispatcher.removeEventListener(DestroyObjectEvent.DESTROY_OBJECT_EVENT, onDestroyObject);
		}
	}
	
	// always % based BUT % and total can attach some details
	public void queueAchievement(string id, float progress = 100, float total = 100)
	{
		// New items are silently dropped once the count is above 64, so the queue peaks at 65
		// entries.
		if (achievementQueue.Count > 64)
		{
			return;
		}

		// Every item is normalised to a 0–100 scale: progress 3 of total 10 becomes 30 out of 100,
		// and only values of 100 or more unlock.
		achievementQueue.Add(new AchievementQueueItem(id, (progress/total) * 100f, 100f));
	}
	
	public void onDestroyObject(CEvent e)
	{
		DestroyObjectEvent evt = e as DestroyObjectEvent;
		
		PlayerProgressVO vo = GameConfigComponent.instance.playerProgress;
		if (evt.destoryedObjectType == "hay")
		{
			// The pre-increment stores the new count in the progress data before queueing it, and
			// only the first entry of each totals array is checked.
			queueAchievement(GameConstants.ACHIEVEMENT_HIT_X_HAY_1, ++vo.ACH_destroyHayCnt, GameConstants.ACHIEVEMENT_HIT_X_HAY_TOTALS[0]);
		}
		else if (evt.destoryedObjectType == "hedge")
		{
			queueAchievement(GameConstants.ACHIEVEMENT_HIT_X_HEDGE_1, ++vo.ACH_destroyHedgeCnt, GameConstants.ACHIEVEMENT_HIT_X_HEDGE_TOTALS[0]);
		}
	}

	public void notifyHitSelf()
	{
		// The notify methods do nothing while the component is disabled; onDestroyObject has no
		// such check.
		if (!enabled)
		{
			return;
		}

		PlayerProgressVO vo = GameConfigComponent.instance.playerProgress;
		queueAchievement(GameConstants.ACHIEVEMENT_HIT_X_SELF_1, ++vo.ACH_hitSelfCnt, GameConstants.ACHIEVEMENT_HIT_X_SELF_TOTALS[0]);
	}

	public void notifyHitWall()
	{
		if (!enabled)
		{
			return;
		}

		PlayerProgressVO vo = GameConfigComponent.instance.playerProgress;
		queueAchievement(GameConstants.ACHIEVEMENT_HIT_X_WALLS_1, ++vo.ACH_hitWallCnt, GameConstants.ACHIEVEMENT_HIT_X_WALLS_TOTALS[0]);
	}

	public void notifyMineDeath()
	{
		if (!enabled)
		{
			return;
		}

		PlayerProgressVO vo = GameConfigComponent.instance.playerProgress;
		queueAchievement(GameConstants.ACHIEVEMENT_MINE_DEATH_1, ++vo.ACH_MineDeathCnt, GameConstants.ACHIEVEMENT_MINE_DEATH_TOTALS[0]);
	}

	public void notifyMineDisarm()
	{
		if (!enabled)
		{
			return;
		}

		PlayerProgressVO vo = GameConfigComponent.instance.playerProgress;
		queueAchievement(GameConstants.ACHIEVEMENT_MINE_DISARM_1, ++vo.ACH_MineDisarmCnt, GameConstants.ACHIEVEMENT_MINE_DISARM_TOTALS[0]);
	}

	IEnumerator CoReporter()
	{
		WaitForSeconds w = new WaitForSeconds(0.5f);
		
		while (true)
		{
			yield return w;
			
			if (achievementQueue.Count <= 0)
			{
				continue;
			}

			if (!SteamManager.Initialized)
			{
				// When Steam is not ready the item stays queued and the check repeats after a full
				// second.
				yield return new WaitForSeconds(0.5f);
				continue;
			}

			AchievementQueueItem item = achievementQueue[0];
			achievementQueue.RemoveAt(0);

			// Items below 100 percent are removed without any Steam call.
			if (item.progress >= item.total)
			{
				SteamUserStats.SetAchievement(item.name);
			}
		}
	}
}
