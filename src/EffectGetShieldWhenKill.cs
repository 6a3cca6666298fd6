/*
 * After a killing blow, with the given probability, heals the stored creature's shield by value
 * and attaches a shield effect.
 */
using Mirror;
using UnityEngine;

public class EffectGetShieldWhenKill : Effect
{
    private CreatureObject creatrue;

    private float probability;

    private int value;

    public EffectGetShieldWhenKill(CreatureObject creatrue, float probability, int value)
    {
        this.creatrue = creatrue;
        this.probability = probability;
        this.value = value;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // The target counts as killed when it is no longer alive after this damage; living targets
        // never trigger the roll's reward.
        if (!dmgTarget.isAlive && Random.Range(0, 1f) < probability)
        {
            creatrue.HealShield(value);
            creatrue.RpcAttachFollowFX(GlobalConstant.KeyFXGetShield);
        }
    }
}
