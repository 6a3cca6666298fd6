/*
 * Melee weapon that picks its damage entity by charge level: a level of 1 or more uses
 * damageEntity2 and gives its SplitMeleeDamage a crit rate of 999. Both levels set isEffect.
 */
using UnityEngine;

public class DarthSaber : MeleeWeapon
{
    public GameObject damageEntity1;
    public GameObject damageEntity2;

    private float accumulatedLevel;

    protected override void AttackInside(AttackInfo info)
    {
        // The level is kept in a field for InitDamage, and damageEntity is chosen before the base
        // call runs.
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
        obj.GetComponent<SplitMeleeDamage>().isEffect = true;
        if (accumulatedLevel >= 1)
        {
            obj.GetComponent<SplitMeleeDamage>().critRate = 999;
        }
    }
}
