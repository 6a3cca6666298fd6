/*
 * After damage, with the given probability, adds a BuffSlowDown with the stored duration to a
 * still-living target, tagged with this effect's ID.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectSlowDown : Effect
{
    private float probability;

    private float duration;

    /// <summary>
    /// Probability 1 means every hit on a living target slows it.
    /// </summary>
    public EffectSlowDown(int ID, float duration) : this(ID, 1, duration) { }

    public EffectSlowDown(int ID, float probability, float duration)
    {
        this.ID = ID;
        this.probability = probability;
        this.duration = duration;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // Dead targets are skipped before the roll.
        if (dmgTarget.isAlive && Random.Range(0f, 1f) < probability)
        {
            var buff = new BuffSlowDown(duration);
            buff.ID = ID;
            dmgTarget.AddBuff(buff);
        }
    }
}
