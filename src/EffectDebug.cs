/*
 * Collects damage statistics for a DebugWeaponBuff: hits before damage, then total, minimum,
 * maximum and critical totals after damage.
 */
using UnityEngine;

public class EffectDebug : Effect
{
    private DebugWeaponBuff buff;

    public EffectDebug(DebugWeaponBuff buff)
    {
        this.buff = buff;
    }

    public override void OnDamageBefore(DamageObject dmgSource, CreatureObject dmgTarget)
    {
        // Hits without a target are not counted.
        if (dmgTarget != null)
        {
            buff.hitCount += 1;
        }
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        buff.allDamage += damageInfo.damage;
        // minDamage only drops when a hit is lower, so its starting value acts as the ceiling.
        if (damageInfo.damage < buff.minDamage)
        {
            buff.minDamage = damageInfo.damage;
        }
        if (damageInfo.damage > buff.maxDamage)
        {
            buff.maxDamage = damageInfo.damage;
        }
        if (damageInfo.isCrit)
        {
            buff.critCount += 1;
            buff.critDamage += damageInfo.damage;
        }
    }
}
