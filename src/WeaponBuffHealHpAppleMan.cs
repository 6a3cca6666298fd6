/*
 * Adds a heal-on-kill effect to each spawned damage object; the effect receives the weapon itself
 * plus the probability and value given at construction.
 */
using UnityEngine;

public class WeaponBuffHealHpAppleMan : WeaponBuff
{
    public float probability;
    public float value;

    public WeaponBuffHealHpAppleMan(float probability, float value)
    {
        this.probability = probability;
        this.value = value;
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        var eff = new EffectHealHpWhenKill(target, probability, value);
        dmg.AddEffect(eff);
    }
}
