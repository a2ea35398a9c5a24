using System;
using System.Collections.Generic;

/// <summary>
/// The store items, pickups and random pickup selectors loaded by GameConfigComponent, each keyed
/// by name.
/// </summary>
public class StoreService
{
	protected static StoreService g_StoreService = null;

	public Dictionary<string, StoreItemEntryVO> cachedStoreItemsDict = new Dictionary<string, StoreItemEntryVO>();

	public Dictionary<string, PickupItemEntryVO> cachedPickupItemsDict = new Dictionary<string, PickupItemEntryVO>();

	public Dictionary<string, PickupSpawnRandChanceVO> cachedRandPickupSelectors = new Dictionary<string, PickupSpawnRandChanceVO>();

	/// <summary>
	/// The last StoreService created.
	/// </summary>
	public static StoreService instance
	{
		get { return g_StoreService; }
	}

	public StoreService()
	{
		g_StoreService = this;
	}

	/// <summary>
	/// Null for an unknown or null id.
	/// </summary>
	public StoreItemEntryVO getItem(string itemId)
	{
		if (itemId == null || cachedStoreItemsDict == null || !cachedStoreItemsDict.ContainsKey(itemId))
		{
			return null;
		}
		return cachedStoreItemsDict[itemId];
	}

	public PickupItemEntryVO getPickup(string name)
	{
		if (name == null || cachedPickupItemsDict == null || !cachedPickupItemsDict.ContainsKey(name))
		{
			return null;
		}
		return cachedPickupItemsDict[name];
	}

	public PickupSpawnRandChanceVO getRandPickupSelector(string name)
	{
		if (name == null || cachedRandPickupSelectors == null || !cachedRandPickupSelectors.ContainsKey(name))
		{
			return null;
		}
		return cachedRandPickupSelectors[name];
	}
}
