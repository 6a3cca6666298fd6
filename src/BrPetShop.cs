/*
 * Pet shop whose every slot gets a newly generated chest pet priced at 200; its stock is not saved
 * or restored, since both serialization hooks return null.
 */
using UnityEngine;
using Mirror;
using SimpleJSON;
using NorbeVex;

public class BrPetShop : ShopBase
{
    protected override GameObject GetItem(int index)
    {
        GameObject item = GameManager.GetManager<LootManager>().GenerateChestPet();
        item.GetComponent<PetItem>().price = 200;
        return item;
    }

    protected override GameObject DeserializeItem(int index, JSONNode node)
    {
        return null;
    }

    protected override JSONNode SerializeItem(int index, SaleItem item)
    {
        return null;
    }
}
