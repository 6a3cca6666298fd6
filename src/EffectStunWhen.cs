/*
 * After damage, with the given probability, adds a BuffStun with the stored duration and cooldown
 * to a still-living target on every hit or only on critical hits.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectStunWhen : Effect
{
    public float probability;
    public float duration;
    public float coolDown;
    private Timing timing;

    public EffectStunWhen(float probability, float duration, float coolDown, Timing timing)
    {
        this.probability = probability;
        this.duration = duration;
        this.coolDown = coolDown;
        this.timing = timing;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        // Dead targets return early, before the base hook and before any roll.
        if (!dmgTarget.isAlive)
        {
            return;
        }
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // One roll per hit; for OnCrit it must succeed and the hit must be critical, and
        // probability 0 never stuns.
        bool isSuccess = Random.Range(0f, 1f) < probability;
        // OnKill is not handled, which fits the early return for dead targets.
        switch (timing)
        {
            case Timing.OnCrit:
                if (damageInfo.isCrit && isSuccess)
                {
                    dmgTarget.AddBuff(new BuffStun(duration, coolDown));
                }
                break;
            case Timing.OnHit:
                if (isSuccess)
                {
                    dmgTarget.AddBuff(new BuffStun(duration, coolDown));
                }
                break;
        }
    }
}
