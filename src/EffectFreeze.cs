/*
 * Before damage lands, adds a BuffFreeze built from the slow ratio and duration to the target.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectFreeze : Effect
{
    public float slowPercent;
    public float duration;

    public EffectFreeze(float slowDownRatio, float duration)
    {
        // The constructor's slowDownRatio is stored as slowPercent unchanged.
        this.slowPercent = slowDownRatio;
        this.duration = duration;
    }

    public override void OnDamageBefore(DamageObject dmgSource, CreatureObject dmgTarget)
    {
        base.OnDamageBefore(dmgSource, dmgTarget);
        dmgTarget.AddBuff(new BuffFreeze(slowPercent, duration));
    }
}
