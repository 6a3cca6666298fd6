/*
 * Weapon shop that fills slots by index and does not serialize its stock. Slots 0 to 3 get level
 * weapons priced in coins from rarity. Slot 4 gets a boss weapon priced in cores, and later slots
 * get an AddBuffCountItem.
 */
using UnityEngine;
using Mirror;
using SimpleJSON;
using NorbeVex;

public class BrWeaponShop : ShopBase
{
    protected override GameObject GetItem(int index)
    {
        LootManager lootManager = GameManager.GetManager<LootManager>();
        DataManager data = GameManager.GetManager<DataManager>();
        GameObject item;
        if (index < 4)
        {
            // Both level arguments are index*2, giving levels 0, 2, 4 and 6.
            item = lootManager.GenerateLevelWeapon(index * 2, index * 2);

            var weapon = item.GetComponent<Weapon>();
            var define = data.config.Weapon.Find(x => x.Key == weapon.keyName);

            int value1 = Mathf.Clamp(define.Rare, 0, 4);
            int value2 = Mathf.Clamp(define.Rare - 4, 0, 3);
            int value3 = Mathf.Clamp(define.Rare - 7, 0, 5);
            // Each rarity point adds 200 up to 4, 400 from 5 to 7, and 200 beyond that, minus 200.
            // For example, Rare 5 gives -200+800+400=1000, and Rare 0 or 1 gives 0. Melee weapons
            // then get half by integer division.
            weapon.price = Mathf.Max(0, -200 + value1 * 200 + value2 * 400 + value3 * 200);
            if(weapon is MeleeWeapon)
            {
                weapon.price /= 2;
            }   
        }
        else if (index < 5)
        {
            item = lootManager.GenerateBossWeapon(LevelCategory.Basement);
            if (item != null)
            {
                var weapon = item.GetComponent<Weapon>();
                var define = data.config.Weapon.Find(x => x.Key == weapon.keyName);

                // Core price grows 10 per rarity point, e.g. Rare 3 costs 50 cores.
                weapon.price = 20 + define.Rare * 10;
                weapon.priceType = PriceType.Core;
            }
        }
        else
        {
            item = lootManager.GenerateItem("AddBuffCountItem", false);
        }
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
