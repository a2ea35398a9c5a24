using System;

using pumpkin.core.net;

/// <summary>
/// A collectable item, from levelData/PickupItemEntry_all.json, looked up by name.
/// </summary>
[Serializable]
public class PickupItemEntryVO : ValueObject
{
	public string name;
	public string icon;
	public int coinsRewardValue = 0;
	public bool isGib = false;
	/// <summary>
	/// Scale of the icon in the level end collection count.
	/// </summary>
	public float levelEndCountScale = 1.0f;

	public PickupItemEntryVO()
	{
	}
}
