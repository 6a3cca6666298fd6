/*
 * Skill that gives its target one point of shield and attaches a shield effect that follows it.
 */
using UnityEngine;

public class SkillHealShield : Skill {
    CreatureObject target;
    public SkillHealShield(CreatureObject target)
    {
        this.target = target;
    }
    public override void Cast()
    {
        base.Cast();
        target.HealShield(1);
        target.RpcAttachFollowFX(GlobalConstant.KeyFXGetShield);
    }
}
