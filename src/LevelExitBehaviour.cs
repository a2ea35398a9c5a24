using UnityEngine;
using System.Collections;

/// <summary>
/// Exit portal a mission (or the open portal perk) places in the level. OpenDoor opens it; when
/// the head of the conga line goes in, the mission it was opened for is completed, the rest of the
/// line follows it in (each drone hides itself at the open "LevelEnd") and the level ends.
/// </summary>
public class LevelExitBehaviour : MonoBehaviour
{
	/// <summary>
	/// Mission completed when the conga line goes through; none only ends the level.
	/// </summary>
	public MonoBehaviour completionMissionOnExit;

	public bool isOpen = false;
	public bool completed = false;

	/// <summary>
	/// Time.time at which the portal counts as expired; 0 never expires. Whoever sets it closes
	/// the portal (destroyPortal) once expired.
	/// </summary>
	public float m_ExpireTime = 0f;

	/// <summary>
	/// Longest wait for the line to walk in before the level ends.
	/// </summary>
	public float maxWalkInTime = 3f;

	public bool expired
	{
		get { return m_ExpireTime > 0f && Time.time >= m_ExpireTime; }
	}

	/// <summary>
	/// Sent by whoever placed the portal.
	/// </summary>
	public void OpenDoor()
	{
		isOpen = true;
		if (GameDirector.instance)
		{
			GameDirector.instance.exitOpen = true;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!isOpen || completed)
		{
			return;
		}

		if (!PickupBehaviour.currentHead(other))
		{
			return;
		}

		completed = true;
		StartCoroutine(OnExitEntered());
	}

	IEnumerator OnExitEntered()
	{
		MissionBehaviour mission = completionMissionOnExit as MissionBehaviour;
		if (mission)
		{
			mission.completeMission();
		}

		// The line keeps its heading into the portal; no more turns.
		SnakeController.instance.playerInputEnabled = false;

		float startTime = Time.time;
		while (Time.time - startTime < maxWalkInTime && !lineInside())
		{
			yield return null;
		}

		if (HUD.instance)
		{
			HUD.instance.showEndLevel();
		}
	}

	/// <summary>
	/// True once every follower has gone in (a drone going in turns its collider off).
	/// </summary>
	protected bool lineInside()
	{
		ZombieFollow follow = ZombieFollow.instance;
		if (!follow)
		{
			return true;
		}
		for (int i = 0; i < follow.zombieGOs.Count; i++)
		{
			ZombieDroneBehaviour drone = follow.zombieGOs[i];
			if (drone && drone.collider && drone.collider.enabled)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Closes the portal and removes it from the level.
	/// </summary>
	public void destroyPortal()
	{
		if (isOpen)
		{
			isOpen = false;
			if (GameDirector.instance && !otherPortalOpen())
			{
				GameDirector.instance.exitOpen = false;
			}
		}
		Destroy(gameObject);
	}

	protected bool otherPortalOpen()
	{
		LevelExitBehaviour[] exits = (LevelExitBehaviour[])FindObjectsOfType(typeof(LevelExitBehaviour));
		for (int i = 0; i < exits.Length; i++)
		{
			if (exits[i] != this && exits[i].isOpen)
			{
				return true;
			}
		}
		return false;
	}
}
