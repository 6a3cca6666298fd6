/*
 * After damage from a melee attack, adds a BuffStunByMelee to a still-living target on every hit
 * or only on critical hits.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectStunByMelee : Effect
{
    public float duration;
    public float coolDown;
    private Timing timing;

    /// <summary>
    /// By default there is no cooldown and every melee hit stuns.
    /// </summary>
    public EffectStunByMelee(float duration, float coolDown = 0f, Timing timing = Timing.OnHit)
    {
        this.duration = duration;
        this.coolDown = coolDown;
        this.timing = timing;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        // Dead targets return early, before the base hook.
        if (!dmgTarget.isAlive)
        {
            return;
        }
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // Ranged and other damage objects never stun through this effect.
        bool isMelee = dmgSource is MeleeDamage;//判断伤害来源是不是近战
        if (isMelee)
        {
            // OnKill is not handled, which fits the early return for dead targets.
            switch (timing)
            {
                case Timing.OnCrit:
                    if (damageInfo.isCrit)
                    {
                        dmgTarget.AddBuff(new BuffStunByMelee(duration, coolDown));
                    }
                    break;
                case Timing.OnHit:
                    dmgTarget.AddBuff(new BuffStunByMelee(duration, coolDown));
                    break;
            }
        }
    }
}
