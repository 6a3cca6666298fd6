/*
 * When looted, raises the player's maximum weapon buff count by one after the base loot handling.
 */
using DG.Tweening.Core.Easing;
using UnityEngine;

public class AddBuffCountItem : ConsumableItem
{
    public override void OnLoot(HumanoidObject host)
    {
        base.OnLoot(host);

        (host as PlayerObject).NetworkweaponBuffCountMax = (host as PlayerObject).weaponBuffCountMax + 1;
    }
}
