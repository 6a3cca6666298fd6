/*
 * After a killing blow, with the given probability, heals the weapon's current owner by value and
 * attaches a heal effect.
 */
using Mirror;
using UnityEngine;

public class EffectHealHpWhenKill : Effect
{
    public Weapon weapon;
    public float probability;
    public float value;

    public EffectHealHpWhenKill(Weapon weapon, float probability, float value)
    {
        this.weapon = weapon;
        this.probability = probability;
        this.value = value;
    }
    public override void OnDamageAfter(DamageObject dmgSource, CreatureObject dmgTarget, DamageInfo damageInfo)
    {
        base.OnDamageAfter(dmgSource, dmgTarget, damageInfo);
        // The owner is read at hit time, so the heal follows whoever holds the weapon; an
        // ownerless weapon heals nobody.
        if (!dmgTarget.isAlive && Random.Range(0, 1f) < probability && weapon.owner != null)
        {
            weapon.owner.HealHp(value);
            weapon.owner.RpcAttachFollowFX(GlobalConstant.KeyFXHeal);
        }
    }


}
