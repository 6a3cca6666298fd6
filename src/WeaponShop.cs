/*
 * Fills a shop's sale slots by index and stores them for saving: slots 0 to 2 hold level weapons
 * saved as full weapon JSON, slot 3 holds an AddBuffCountItem, and later slots hold a Candy or a
 * HealShieldItem with equal chance, saved by item id.
 */
using SimpleJSON;
using NorbeVex;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class WeaponShop : ShopBase
{
	protected override GameObject GetItem(int index)
	{
		LootManager lootManager = GameManager.GetManager<LootManager>();
		if (index < 3)
		{
			return lootManager.GenerateLevelWeapon(0, 0, 0);
		}
		else if (index < 4)
		{
			return lootManager.GenerateItem("AddBuffCountItem", false);
		}
		else
		{
			return lootManager.GenerateItem(Random.Range(0f, 1f) < .5f ? "Candy" : "HealShieldItem", false);
		}
	}

	protected override JSONNode SerializeItem(int index, SaleItem saleItem)
	{
		JSONNode node;
		if (index < 3)
		{
			if (saleItem != null && saleItem.enabled)
			{
				node = saleItem.GetComponent<Weapon>().Serialize();
			}
			else
			{
				// -1 marks a slot that is empty or whose SaleItem is disabled; DeserializeItem
				// turns it back into null.
				node = -1;
			}
		}
		else
		{
			node = saleItem == null || !saleItem.enabled ? -1 : saleItem.GetComponent<Item>().id;
		}

		return node;
	}

	protected override GameObject DeserializeItem(int index, JSONNode json)
	{
		if (index < 3)
		{
			if (json != -1)
			{
				return Weapon.Deserialize(json.AsObject).gameObject;
			}
			else
			{
				return null;
			}
		}
		else
		{
			LootManager lootManager = GameManager.GetManager<LootManager>();
			if (json != -1)
			{
				return lootManager.GenerateItem((int)json);
			}
			else
			{
				return null;
			}
		}
	}
}
