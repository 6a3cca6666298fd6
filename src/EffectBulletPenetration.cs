/*
 * Marks bullets as penetrating after they deal damage, with the strength chosen by level.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectBulletPenetration : Effect
{
    private int level;

    public EffectBulletPenetration(int level)
    {
        this.level = level;
    }

    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // Only bullets are affected; melee and other damage objects pass through unchanged.
        if (!(dmgSource is Bullet))
        {
            return;
        }
        // Level 1 penetrates only on critical hits, level 2 on every hit, level 3 adds power
        // penetration; any other level does nothing.
        switch (level)
        {
            case 1:
                if (damageInfo.isCrit)
                {
                    (dmgSource as Bullet).isPenetration = true;
                }
                break;
            case 2:
                (dmgSource as Bullet).isPenetration = true;
                break;
            case 3:
                (dmgSource as Bullet).isPenetration = true;
                (dmgSource as Bullet).isPowerPenetration = true;
                break;
        }
    }
}
