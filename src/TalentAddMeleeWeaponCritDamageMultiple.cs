/*
 * Talent that adds a fixed amount to the crit damage multiple of melee weapons only. It applies
 * the amount to all listed melee weapons on cast and to each melee weapon as it is added. It
 * removes the amount on drop, and from all listed melee weapons on removal.
 */
using UnityEngine;

public class TalentAddMeleeWeaponCritDamageMultiple : TalentBuff
{

    float addCritDamageMultiple;

    public TalentAddMeleeWeaponCritDamageMultiple(float addCritDamageMultiple)
    {
        this.addCritDamageMultiple = addCritDamageMultiple;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        var humanoid = target as HumanoidObject;
        foreach (var weapon in humanoid.weaponList)
        {
            // Weapons of other types are skipped here and in every other hook, keeping add and
            // remove balanced.
            if(weapon is MeleeWeapon)
                weapon.critDamageMultiple += addCritDamageMultiple;
        }
        return true;
    }

    public override void OnAddWeapon(Weapon weapon)
    {
        if (weapon is MeleeWeapon)
            weapon.critDamageMultiple += addCritDamageMultiple;
    }

    /// <summary>
    /// Subtracting on drop leaves the weapon without the bonus, so picking it up again adds it only
    /// once.
    /// </summary>
    public override void OnDropWeapon(Weapon weapon)
    {
        if (weapon is MeleeWeapon)
            weapon.critDamageMultiple -= addCritDamageMultiple;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var humanoid = target as HumanoidObject;
        foreach (var weapon in humanoid.weaponList)
        {
            if (weapon is MeleeWeapon)
                weapon.critDamageMultiple -= addCritDamageMultiple;
        }
    }
}
