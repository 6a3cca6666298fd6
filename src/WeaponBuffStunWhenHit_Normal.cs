/*
 * Passes the probability, duration and cooldown set at construction into an on-hit stun effect. A
 * new effect is created for each spawned damage object, so no effect instance is shared between
 * them.
 */
using UnityEngine;


public class WeaponBuffStunWhenHit_Normal : WeaponBuff
{
    public float probability;
    public float duration;
    public float coolDown;

    public WeaponBuffStunWhenHit_Normal(float probability, float duration, float coolDown)
    {

        this.probability = probability;
        this.duration = duration;
        this.coolDown = coolDown;
    }
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectStunWhen(probability,duration, coolDown, Effect.Timing.OnHit));
    }
}
