/*
 * Adds an auto-track effect to every damage object the weapon spawns.
 */
using UnityEngine;

public class WeaponBuffAutoTrack : WeaponBuff
{
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectAutoTrack());
    }
}
