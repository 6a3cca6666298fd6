/*
 * After every damage event, adds a BuffStop with the stored duration to the target.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectStop : Effect
{
    public float duration;

    public EffectStop(float duration)
    {
        this.duration = duration;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        dmgTarget.AddBuff(new BuffStop(duration));
    }
}
