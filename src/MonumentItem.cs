/*
 * On loot, casts the host to PlayerObject and passes this item to LootMonumentItem.
 */
using UnityEngine;
 
#pragma warning disable 618
public class MonumentItem : ConsumableItem {
    public override void OnLoot(HumanoidObject host) {
        base.OnLoot(host);
        (host as PlayerObject).LootMonumentItem(this);
    }
}
