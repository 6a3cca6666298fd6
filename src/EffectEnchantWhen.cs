/*
 * After damage, with the given probability, adds a BuffEnchant with the stored duration and
 * cooldown to the target on every hit or only on critical hits.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectEnchantWhen : Effect
{
    private float probability;
    private float duration;
    private float coolDown;
    private Timing timing;

    public EffectEnchantWhen(float probability, float duration, float coolDown, Timing timing)
    {
        this.probability = probability;
        this.duration = duration;
        this.coolDown = coolDown;
        this.timing = timing;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // One roll per damage event; probability 0 never succeeds because the roll is never below
        // 0, and 0.25 succeeds about a quarter of the time.
        bool isSuccess = Random.Range(0f, 1f) < probability;
        // OnKill is not handled, so that timing adds nothing.
        switch (timing)
        {
            // OnCrit needs both a critical hit and a successful roll.
            case Timing.OnCrit:
                if (damageInfo.isCrit && isSuccess)
                {
                    dmgTarget.AddBuff(new BuffEnchant(duration, coolDown));
                }
                break;
            case Timing.OnHit:
                if (isSuccess)
                {
                    dmgTarget.AddBuff(new BuffEnchant(duration, coolDown));
                }
                break;
        }
    }
}
