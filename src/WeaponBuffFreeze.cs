/*
 * Carries the slow percent and duration given at construction into a new freeze effect added to
 * each spawned damage object.
 */
using UnityEngine;

public class WeaponBuffFreeze : WeaponBuff
{
    public float slowPercent;
    public float duration;
    public WeaponBuffFreeze(float slowPercent, float duration)
    {
        this.slowPercent = slowPercent;
        this.duration = duration;
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectFreeze(slowPercent, duration));
    }
}
