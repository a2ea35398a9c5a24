using System;

using pumpkin.core.net;

/// <summary>
/// What the player owns of one store item: how many, the loadout slot it sits in and the body
/// part it is worn on (-1 for none).
/// </summary>
[Serializable]
public class StoreItemPurchasStateVO : ValueObject
{
	public string itemId;
	public int count = 0;
	public int slotId = -1;
	public int bodyPartId = -1;

	public StoreItemPurchasStateVO()
	{
	}

	public StoreItemPurchasStateVO(string itemId)
	{
		this.itemId = itemId;
	}
}
