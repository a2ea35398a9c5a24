using System;

using pumpkin.core.net;

/// <summary>
/// A named pool of pickup names, from levelData/PickupSpawnRandChance_all.json. Missions pick
/// their spawned pickups from the pool their selector names.
/// </summary>
[Serializable]
public class PickupSpawnRandChanceVO : ValueObject
{
	public string name;
	public string[] pickupIDs;

	public PickupSpawnRandChanceVO()
	{
	}
}
