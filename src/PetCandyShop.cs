/*
 * Stocks every slot with a freshly generated candy. Each slot is saved as the item's numeric id,
 * or -1 when the slot is empty or its sale item is disabled, and loading regenerates the item from
 * that id.
 */
using UnityEngine;
using Mirror;
using DG.Tweening;
using NorbeVex;
using SimpleJSON;

public class PetCandyShop : ShopBase
{
	protected override GameObject GetItem(int index)
	{
		LootManager lootManager = GameManager.GetManager<LootManager>();

		return lootManager.GenerateItem("Candy");
	}

	protected override JSONNode SerializeItem(int index, SaleItem saleItem)
	{
		JSONNode json = -1;
		if (saleItem != null && saleItem.enabled)
			json = saleItem.GetComponent<Item>().id;
		else
			json = -1;

		return json;
	}

	protected override GameObject DeserializeItem(int index, JSONNode json)
	{
		LootManager lootManager = GameManager.GetManager<LootManager>();

		if (json != -1)
			return lootManager.GenerateItem((int)json);
		else
			return null;
	}
}
