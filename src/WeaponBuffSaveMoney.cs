/*
 * Adds a save-money effect to each damage object the weapon spawns.
 */
using UnityEngine;

public class WeaponBuffSaveMoney : WeaponBuff
{
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        dmg.AddEffect(new EffectSaveMoney());
    }
}
