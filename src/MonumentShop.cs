/*
 * Fills shop slots with monument items drawn at random, without repeats, from a pool fetched from
 * LootManager with three items filtered out; every item is priced at 300. The pool is refetched
 * only once it empties, so repeats come only after every pooled item has been drawn. Stock is
 * never saved or restored, since both serialization methods return null.
 */
using System.Collections.Generic;

using UnityEngine;
using Mirror;
using DG.Tweening;
using NorbeVex;
using SimpleJSON;

public class MonumentShop : ShopBase
{
	List<MonumentItem> monumentItemList = new List<MonumentItem>();

	protected override GameObject GetItem(int index)
	{
		LootManager lootManager = GameManager.GetManager<LootManager>();

		if (monumentItemList.Count == 0)
		{
			monumentItemList = lootManager.GetNewMonumentItems();
			monumentItemList = monumentItemList.FindAll(x => x.keyName != "item_lootMoreMoney");
			monumentItemList = monumentItemList.FindAll(x => x.keyName != "item_magnetMoney");
			monumentItemList = monumentItemList.FindAll(x => x.keyName != "item_hurtStunEnemy");
		}
		int rand = Random.Range(0, monumentItemList.Count);
		GameObject item = lootManager.GenerateItem(monumentItemList[rand].id);
		monumentItemList.RemoveAt(rand);
        item.GetComponent<MonumentItem>().price = 300;
        return item;
	}

	protected override GameObject DeserializeItem(int index, SimpleJSON.JSONNode node)
	{
		return null;
	}

	protected override SimpleJSON.JSONNode SerializeItem(int index, SaleItem item)
	{
		return null;
	}
}
