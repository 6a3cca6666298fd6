/*
 * Melee weapon that uses damageEntity2 when the charge level is 1 or more and adds an
 * EffectDeathScythe to that hit. Otherwise it uses damageEntity1.
 */
using UnityEngine;

public class DeathScythe : MeleeWeapon
{
    public GameObject damageEntity1;
    public GameObject damageEntity2;

    private float accumulatedLevel;

    protected override void AttackInside(AttackInfo info)
    {
        accumulatedLevel = info.accumulatedLevel;
        if (info.accumulatedLevel >= 1)
        {
            damageEntity = damageEntity2;
        }
        else
        {
            damageEntity = damageEntity1;
        }
        base.AttackInside(info);
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);
        if (accumulatedLevel >= 1)
        {
            // The effect carries a third of Damage; for example, Damage 30 gives 10.
            obj.GetComponent<DamageObject>().AddEffect(new EffectDeathScythe(owner,Damage/3));
        }
    }

}
