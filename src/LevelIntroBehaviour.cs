using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Level intro cut scene: the camera glides to a civilian, who turns into the first zombie, the
/// head of the conga line. Outside the tutorial the player then gets control, with the start
/// message shown until the first move.
/// </summary>
public class LevelIntroBehaviour : MonoBehaviour
{
	/// <summary>
	/// Civilian to turn; none picks a random one from the level's civilians.
	/// </summary>
	public GameObject targetCivilian;

	/// <summary>
	/// Civilians never picked to turn (a mission's speakers).
	/// </summary>
	public List<GameObject> introIgnoreCivilians = new List<GameObject>();

	/// <summary>
	/// Height of the camera over the level during the intro; the main camera's own height unless
	/// set.
	/// </summary>
	public float cameraY = 0f;
	protected bool m_CameraYRead = false;

	/// <summary>
	/// Set by the tutorial, which hands control to the player itself.
	/// </summary>
	public bool tutorialMode = false;
	public string tutorialZombiePrefab = string.Empty;

	/// <summary>
	/// Set once the first zombie is made.
	/// </summary>
	public bool complete = false;

	public float cameraMoveTime = 1.5f;
	public float turnDelay = 0.5f;
	public float afterTurnDelay = 1.0f;

	/// <summary>
	/// Name of the turned civilian's prefab when the level has no civilian to turn.
	/// </summary>
	public string defaultCivilianName = "civi_1";

	void Awake()
	{
		readCameraY();
	}

	protected void readCameraY()
	{
		if (!m_CameraYRead && Camera.main)
		{
			cameraY = Camera.main.transform.position.y;
			m_CameraYRead = true;
		}
	}

	/// <summary>
	/// Runs the intro; missions wait for complete and then for the conga line to be enabled.
	/// </summary>
	public void StartLevelIntro()
	{
		complete = false;
		StartCoroutine(DoLevelIntro());
	}

	IEnumerator DoLevelIntro()
	{
		SnakeController.instance.enabled = false;

		yield return StartCoroutine(FindRandomCivilianTarget());

		if (tutorialMode)
		{
			yield break;
		}

		SnakeController.instance.gameStarted = true;
		SnakeController.instance.enabled = true;
		// The HUD turns pausing off while the level loads; the player may pause from here on.
		PauseManager.enableGamePause = true;

		if (HUD.instance)
		{
			HUD.instance.setStartMessageVisible(true);
			// The conga line stands until the first swipe or key.
			while (SnakeController.instance && SnakeController.instance.m_PlayerMoveVec.sqrMagnitude == 0f)
			{
				yield return null;
			}
			HUD.instance.setStartMessageVisible(false);
		}
	}

	/// <summary>
	/// Glides the camera to the target civilian (or a random one) and turns it into the first
	/// zombie; complete is set at the end.
	/// </summary>
	public IEnumerator FindRandomCivilianTarget()
	{
		complete = false;
		// A camera made after this object is read now.
		readCameraY();

		GameObject target = targetCivilian;
		if (!target)
		{
			target = pickRandomCivilian();
		}

		CameraFollowBehaivour camFollow = CameraFollowBehaivour.instance;
		if (camFollow)
		{
			camFollow.cutSceneMode = true;
		}

		Vector3 pos = transform.position;
		string civName = defaultCivilianName;
		if (target)
		{
			CivilianNPC civ = target.GetComponent<CivilianNPC>();
			if (civ)
			{
				// Stands still, facing the camera, while it is looked at.
				civ.npcState = CivilianNPC.STATE_INTRO;
			}

			yield return StartCoroutine(MoveCamera(target.transform.position, cameraMoveTime));
			yield return StartCoroutine(WaitUnpaused(turnDelay));

			pos = target.transform.position;
			civName = target.name;
			if (civ)
			{
				civ.poolReleaseObject();
			}
			else
			{
				Destroy(target);
			}
		}
		else
		{
			yield return StartCoroutine(MoveCamera(pos, cameraMoveTime));
		}

		pos.y = 0f;
		if (VeryBasicLevelBuilderBehaviour.instance)
		{
			VeryBasicLevelBuilderBehaviour.instance.addSmokePop(pos);
		}
		ZombieFollow.instance.CreateFirstZombie(civName, pos, tutorialZombiePrefab, true);

		yield return StartCoroutine(WaitUnpaused(afterTurnDelay));

		if (camFollow)
		{
			camFollow.targetObject = SnakeController.instance.currentHead.gameObject;
			camFollow.cutSceneMode = false;
		}
		complete = true;
	}

	protected GameObject pickRandomCivilian()
	{
		List<CivilianNPC> civilians = GameDirector.instance.civilians;
		List<GameObject> candidates = new List<GameObject>();
		for (int i = 0; i < civilians.Count; i++)
		{
			if (civilians[i] && !introIgnoreCivilians.Contains(civilians[i].gameObject))
			{
				candidates.Add(civilians[i].gameObject);
			}
		}
		if (candidates.Count == 0)
		{
			return null;
		}
		return candidates[Random.Range(0, candidates.Count)];
	}

	/// <summary>
	/// Moves the camera over the point at cameraY, eased in and out.
	/// </summary>
	IEnumerator MoveCamera(Vector3 lookAt, float time)
	{
		Camera cam = Camera.main;
		if (!cam)
		{
			yield break;
		}
		Vector3 from = cam.transform.position;
		Vector3 to = new Vector3(lookAt.x, cameraY, lookAt.z);
		float t = 0f;
		while (t < 1f)
		{
			yield return null;
			if (PauseManager.g_GamePaused)
			{
				yield return StartCoroutine(PauseManager.waitPaused());
			}
			t = time > 0f ? Mathf.Clamp01(t + Time.deltaTime / time) : 1f;
			cam.transform.position = Vector3.Lerp(from, to, t * t * (3f - 2f * t));
		}
	}

	IEnumerator WaitUnpaused(float time)
	{
		yield return new WaitForSeconds(time);
		if (PauseManager.g_GamePaused)
		{
			yield return StartCoroutine(PauseManager.waitPaused());
		}
	}
}
