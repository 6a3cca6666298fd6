/*
 * After damage, adds a BuffDOTPoison with the stored tick damage and tick count to the target,
 * tagged with this effect's ID.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectDOTPoison : Effect
{
    public bool isEffectOnlyCrit;
    public float tickDamage;
    public int tick;

    public EffectDOTPoison(int ID, bool isEffectOnlyCrit, float tickDamage, int tick)
    {
        this.ID = ID;
        this.isEffectOnlyCrit = isEffectOnlyCrit;
        this.tickDamage = tickDamage;
        this.tick = tick;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // Equivalent to "not crit-only, or this hit was critical": a crit-only effect ignores
        // normal hits, and any other effect applies on every hit.
        if ((isEffectOnlyCrit && damageInfo.isCrit) || !isEffectOnlyCrit)
        {
            var buff = new BuffDOTPoison(tickDamage, tick);
            buff.ID = ID;
            dmgTarget.AddBuff(buff);
        }
    }
}
