/*
 * Shop variant whose stock comes from the loot manager's monument items, excluding the item keyed
 * "item_hpUp", and is priced in max HP. A saved slot holds only the item ID, or -1 for an empty or
 * disabled slot. On load the item is regenerated from that ID. Both the fresh and the loaded item
 * pass through SetupItem.
 */
using Mirror;
using SimpleJSON;
using NorbeVex;
using UnityEngine;

public class MonumentShopRoom : ShopBase
{
    protected override GameObject GetItem(int index)
    {
        // 必须有一个
        GameObject go = GameManager.GetManager<LootManager>().GenerateMonumentItem(x => x.keyName != "item_hpUp", false);

        SetupItem(go);
        return go;
    }

    private void SetupItem(GameObject go)
    {
        LogicManager logicManager = GameManager.GetManager<LogicManager>();
        MonumentItem monumentItem = go.GetComponent<MonumentItem>();
        monumentItem.priceType = PriceType.MaxHp;
        RpcSetupItem(go);
        // The price is 1 in heart mode and 2 otherwise, and it is set on the server only; the RPC
        // above sends just the price type to clients.
        monumentItem.price = logicManager.IsHeartMode() ? 1 : 2;
    }

    [ClientRpc]
    void RpcSetupItem(GameObject go)
    {
        go.GetComponent<MonumentItem>().priceType = PriceType.MaxHp;
    }

    protected override JSONNode SerializeItem(int index, SaleItem item)
    {
        if (item == null || item.enabled == false)
        {
            return -1;
        }

        JSONObject jsonObject = new JSONObject();
        jsonObject["ID"] = item.GetComponent<Item>().id;
        return jsonObject;
    }

    protected override GameObject DeserializeItem(int index, JSONNode json)
    {
        if (json == -1) {
            return null;
        }

        GameObject go = GameManager.GetManager<LootManager>().GenerateItem((int)json["ID"]);

        SetupItem(go);
        return go;
    }
}
