/*
 * Talent that adds a fixed amount to the crit damage multiple of a humanoid's weapons of every
 * type. It boosts all listed weapons on cast and each weapon as it is added. It subtracts the
 * amount from a weapon on drop, and from all listed weapons on removal.
 */
using UnityEngine;

public class TalentAddCritDamageMultiple : TalentBuff
{

    float addCritDamageMultiple;

    public TalentAddCritDamageMultiple(float addCritDamageMultiple)
    {
        this.addCritDamageMultiple = addCritDamageMultiple;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        var humanoid = target as HumanoidObject;
        // For example a multiple of 1.5 with 0.5 added becomes 2.0 on every listed weapon.
        foreach(var weapon in humanoid.weaponList)
        {
            weapon.critDamageMultiple += addCritDamageMultiple;
        }
        return true;
    }

    public override void OnAddWeapon(Weapon weapon)
    {
        weapon.critDamageMultiple += addCritDamageMultiple;
    }

    /// <summary>
    /// Dropping subtracts the amount, so a weapon picked up again is boosted once rather than
    /// twice.
    /// </summary>
    public override void OnDropWeapon(Weapon weapon)
    {
        weapon.critDamageMultiple -= addCritDamageMultiple;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var humanoid = target as HumanoidObject;
        foreach (var weapon in humanoid.weaponList)
        {
            weapon.critDamageMultiple -= addCritDamageMultiple;
        }
    }
}
