/*
 * Skill that heals a target, fixed at construction, by a set amount and attaches a heal effect
 * that follows it.
 */
using DG.Tweening;
using UnityEngine;

public class SkillHealHp : Skill
{
    CreatureObject target;

    float healValue;

    public SkillHealHp(float value,CreatureObject target)
    {
        healValue=value;
        this.target = target;
    }
    public override void Cast()
    {
        base.Cast();

        target.HealHp(healValue);
        target.RpcAttachFollowFX(GlobalConstant.KeyFXHeal);
    }
}
