/*
 * On loot, sets the player's current weapon star to its initial star rate plus one.
 */
using UnityEngine;

public class StarItem : ConsumableItem {
    public override void OnLoot(HumanoidObject host) {
        base.OnLoot(host);
        (host as PlayerObject).UpdateCurrentWeaponStar(host.CurrentWeapon.InitalStarRate + 1);
    }
}
