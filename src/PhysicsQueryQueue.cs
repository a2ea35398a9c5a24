/*
 * Spreads physics-query callbacks over fixed updates. addQueue enqueues a callback once, and the
 * coroutine started in Start runs at most one per physics step. removeQueue cannot take items out
 * of the Queue, so it marks queued callbacks in ignoreQueue to be dropped when dequeued. Calling
 * addQueue again clears such a mark.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class PhysicsQueryQueue : MonoBehaviour
{
	public static PhysicsQueryQueue instance;

	public delegate void OnProcessPhysicsQuery();
	
	public int queryCnt = 0;

	protected Queue<OnProcessPhysicsQuery> queue = new Queue<OnProcessPhysicsQuery>();
	protected List<OnProcessPhysicsQuery> ignoreQueue;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		StartCoroutine(QueryQueue());
	}

	public void addQueue(GameObject target, OnProcessPhysicsQuery res)
	{
		if (ignoreQueue != null)
		{
			// Re-adding a callback that was marked for skipping unmarks it, so it runs at its
			// existing place instead of being queued twice.
			ignoreQueue.Remove(res);
		}

		if (!queue.Contains(res))
		{
			queue.Enqueue(res);
		}
	}

	public void removeQueue(OnProcessPhysicsQuery res)
	{
		if (queue.Contains(res))
		{
			if (ignoreQueue == null)
			{
				ignoreQueue = new List<OnProcessPhysicsQuery>();
			}
			if (!ignoreQueue.Contains(res))
			{
				ignoreQueue.Add(res);
			}
		}
	}

	System.Collections.IEnumerator QueryQueue()
	{
		while (true)
		{
			int maxIgnore = 8;

			if (queue.Count > 0)
			{
				// One callback runs per step; skipped entries undo the counter with i-- so they
				// don't use that slot.
				for (int i = 0; i < 1; i++)
				{
					OnProcessPhysicsQuery res = queue.Dequeue();

					if (ignoreQueue != null && ignoreQueue.Count > 0 && ignoreQueue.Contains(res))
					{
						ignoreQueue.Remove(res);

						i--;
						
						// The post-decrement lets eight skips continue, so at most nine marked
						// entries are dropped in one step before the loop gives up.
						if (maxIgnore-- > 0 && queue.Count > 0)
						{
							continue;
						}
						
						break;
					}

					res();
					
					// Counts only callbacks that actually ran, not skipped ones.
					queryCnt++;
					
					if (queue.Count == 0)
					{
						break;
					}
				}
			}

			yield return new WaitForFixedUpdate();
		}
	}
}
