using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.geom;

/// <summary>
/// An item lying in the level. Dropped items fly out from where they were spawned, then land; a
/// landed item touched by the head of the conga line is sent to the head as OnPickup, where it
/// is used and counted for the missions (ZombieDroneBehaviour.OnPickup).
/// </summary>
public class PickupBehaviour : MonoBehaviour
{
	/// <summary>
	/// Flying out to where it lands; it cannot be eaten yet.
	/// </summary>
	public const int PHASE_SPAWNING = 0;
	/// <summary>
	/// On the ground: can be eaten and is pulled in by the magnet perk.
	/// </summary>
	public const int PHASE_LANDED = 10;
	/// <summary>
	/// Eaten or checked out; it is on its way out of the level.
	/// </summary>
	public const int PHASE_USED = 20;

	public GameObject gfx;
	public PickupItemEntryVO itemEntry;
	public int m_PhaseId = PHASE_LANDED;

	/// <summary>
	/// Seconds a dropped item flies before it lands.
	/// </summary>
	public static float spawnFlyTime = 0.5f;

	protected bool m_Registered = false;

	/// <summary>
	/// The collection symbol of the pickups, kept loaded once precached.
	/// </summary>
	protected static MovieClip g_PickupsClip;

	void Awake()
	{
		Transform gfxTransform = transform.FindChild("gfx");
		if (gfxTransform)
		{
			gfx = gfxTransform.gameObject;
		}
	}

	void Start()
	{
		// Used before it started (a checkout item that arrived at once) keeps it out of the list.
		if (m_PhaseId != PHASE_USED && GameDirector.instance)
		{
			GameDirector.instance.pickups.Add(this);
			m_Registered = true;
		}
	}

	void OnDestroy()
	{
		unregister();
	}

	/// <summary>
	/// The conga line's current head, when it is what entered the trigger: by its own collider or by
	/// the zomtrigger sphere it carries. Null for anything else.
	/// </summary>
	public static ZombieDroneBehaviour currentHead(Collider other)
	{
		ZombieDroneBehaviour drone = other.GetComponent<ZombieDroneBehaviour>();
		if (!drone && other.transform.parent)
		{
			drone = other.transform.parent.GetComponent<ZombieDroneBehaviour>();
		}
		if (!drone || !SnakeController.instance || SnakeController.instance.currentHead != drone)
		{
			return null;
		}
		return drone;
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_PhaseId != PHASE_LANDED)
		{
			return;
		}

		ZombieDroneBehaviour drone = currentHead(other);
		if (!drone)
		{
			return;
		}

		// Every receiver on the head hears it (the drone, a tutorial listener); use() runs once.
		drone.gameObject.SendMessage("OnPickup", this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Sets the item this pickup stands for and shows its icon.
	/// </summary>
	public void setPickupEntry(PickupItemEntryVO entry)
	{
		itemEntry = entry;
		if (entry == null || string.IsNullOrEmpty(entry.icon) || !gfx)
		{
			return;
		}

		StaticMovieClipBehaviour smc = gfx.GetComponent<StaticMovieClipBehaviour>();
		if (smc)
		{
			smc.movieClip = new MovieClip(entry.icon);
			smc.renderFrame();
			return;
		}
		MovieClipBehaviour mcb = gfx.GetComponent<MovieClipBehaviour>();
		if (mcb)
		{
			mcb.movieClip = new MovieClip(entry.icon);
		}
	}

	/// <summary>
	/// Takes the pickup out of the level; with playSfx the guzzle sound plays, as when a zombie
	/// eats it. A pickup is used once: later calls do nothing.
	/// </summary>
	public void use(bool playSfx)
	{
		if (m_PhaseId == PHASE_USED)
		{
			return;
		}
		m_PhaseId = PHASE_USED;
		unregister();

		if (collider)
		{
			collider.enabled = false;
		}
		if (playSfx && GameSoundManager.instance)
		{
			GameSoundManager.instance.playSfxRandom(SfxConstants.SFX_ITEM_PICKUP_GUZZLE_LIST, 1f);
		}
		Destroy(gameObject);
	}

	protected void unregister()
	{
		if (!m_Registered)
		{
			return;
		}
		m_Registered = false;
		if (GameDirector.instance)
		{
			GameDirector.instance.pickups.Remove(this);
		}
	}

	/// <summary>
	/// Loads the pickups' collection symbol before play, so the first drop does not stall on it.
	/// </summary>
	public static void precacheSpriteSheetFrames()
	{
		if (g_PickupsClip == null)
		{
			g_PickupsClip = new MovieClip(GameConstants.PRELOAD_PICKUPS_MC);
		}
	}

	/// <summary>
	/// Drops a random pickup from the source, landing 0.5 to 2 units away from it.
	/// </summary>
	public static GameObject spawnRandomPickup(GameObject source, string filterName, bool useMissionSelectors)
	{
		Vector3 pos = source.transform.position;
		Angle a = new Angle(Random.Range(0, 360));
		Vector3 targetPos = pos + a.projectPointVector3XZ(Random.Range(0.5f, 2f));
		return spawnRandomPickupAtPos(pos, targetPos, filterName, useMissionSelectors);
	}

	/// <summary>
	/// Drops a random pickup at pos that flies to targetPos. The item comes from the pickup selector
	/// named filterName (the default selector when there is none of that name) or, with
	/// useMissionSelectors, from one of the selectors the running missions added; each selector is
	/// as likely. Returns null when pickups are off, the level holds MAX_COLLECTABLES of them, or
	/// no item could be chosen.
	/// </summary>
	public static GameObject spawnRandomPickupAtPos(Vector3 pos, Vector3 targetPos, string filterName, bool useMissionSelectors = true)
	{
		if (!GameConfigVO.instance.enablePickups)
		{
			return null;
		}
		if (GameDirector.instance && GameDirector.instance.pickups.Count >= GameConstants.MAX_COLLECTABLES)
		{
			return null;
		}

		PickupItemEntryVO entry = randomPickupEntry(filterName, useMissionSelectors);
		if (entry == null)
		{
			return null;
		}

		GameObject pickupObj = (GameObject)Instantiate(Resources.Load(GameConstants.PICKUP_TEMPLATE));
		pickupObj.transform.position = pos;
		PickupBehaviour pickup = pickupObj.GetComponent<PickupBehaviour>();
		pickup.setPickupEntry(entry);
		pickup.m_PhaseId = PHASE_SPAWNING;

		// Pickups land on the level floor.
		VeryBasicLevelBuilderBehaviour builder = VeryBasicLevelBuilderBehaviour.instance;
		if (builder)
		{
			Bounds b = builder.m_BoundsRestriction;
			if (b.size.x > 0 && b.size.z > 0)
			{
				targetPos.x = Mathf.Clamp(targetPos.x, b.min.x, b.max.x);
				targetPos.z = Mathf.Clamp(targetPos.z, b.min.z, b.max.z);
			}
		}

		GameObjectTweenerBehaviour.moveTo(pickupObj, targetPos, spawnFlyTime, delegate {
			if (pickup && pickup.m_PhaseId == PHASE_SPAWNING)
			{
				pickup.m_PhaseId = PHASE_LANDED;
			}
		});
		return pickupObj;
	}

	protected static PickupItemEntryVO randomPickupEntry(string filterName, bool useMissionSelectors)
	{
		List<PickupSpawnRandChanceVO> selectors = new List<PickupSpawnRandChanceVO>();

		PickupSpawnRandChanceVO selector = StoreService.instance.getRandPickupSelector(filterName);
		if (selector == null)
		{
			selector = StoreService.instance.getRandPickupSelector(GameConstants.DEFAULT_PICKUP_SELECTOR);
		}
		addSelector(selectors, selector);

		if (useMissionSelectors && MissionManagerBehaviour.instance)
		{
			List<string> missionSelectors = MissionManagerBehaviour.instance.activePickupSelectors;
			for (int i = 0; i < missionSelectors.Count; i++)
			{
				addSelector(selectors, StoreService.instance.getRandPickupSelector(missionSelectors[i]));
			}
		}

		if (selectors.Count == 0)
		{
			return null;
		}

		string[] ids = selectors[Random.Range(0, selectors.Count)].pickupIDs;
		return StoreService.instance.getPickup(ids[Random.Range(0, ids.Length)]);
	}

	static void addSelector(List<PickupSpawnRandChanceVO> selectors, PickupSpawnRandChanceVO selector)
	{
		if (selector != null && selector.pickupIDs != null && selector.pickupIDs.Length > 0 && !selectors.Contains(selector))
		{
			selectors.Add(selector);
		}
	}
}
