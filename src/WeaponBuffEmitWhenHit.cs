/*
 * Adds a new emit-on-hit effect to every damage object the weapon spawns.
 */
using UnityEngine;

public class WeaponBuffEmitWhenHit : WeaponBuff
{
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectEmitWhenHit());
    }
}
