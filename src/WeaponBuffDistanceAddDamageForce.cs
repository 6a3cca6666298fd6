/*
 * Gives each spawned damage object an effect that receives the weapon's position at spawn time.
 */
using UnityEngine;

public class WeaponBuffDistanceAddDamageForce : WeaponBuff
{
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectDistanceAddDamageForce(target.transform.position));
    }
}
