/*
 * Talent that adds a fixed amount to the damage multiple of melee weapons only. It covers listed
 * weapons on cast and new weapons as they are added. It subtracts the amount on drop, and from all
 * listed melee weapons on removal.
 */
using UnityEngine;

public class TalentAddMeleeWeaponDamageRatio : TalentBuff
{

    float addDamageRatio;

    public TalentAddMeleeWeaponDamageRatio(float addDamageRatio)
    {
        this.addDamageRatio = addDamageRatio;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        var humanoid = target as HumanoidObject;
        foreach (var weapon in humanoid.weaponList)
        {
            // For example a damageMultiple of 1.0 with 0.3 added becomes 1.3; removal takes it
            // back to 1.0.
            if (weapon is MeleeWeapon)
                weapon.damageMultiple += addDamageRatio;
        }
        return true;
    }

    public override void OnAddWeapon(Weapon weapon)
    {
        if (weapon is MeleeWeapon)
            weapon.damageMultiple += addDamageRatio;
    }

    public override void OnDropWeapon(Weapon weapon)
    {
        // Each dropped melee weapon loses the bonus here, so removal only has to revert weapons
        // still in the list.
        if (weapon is MeleeWeapon)
            weapon.damageMultiple -= addDamageRatio;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var humanoid = target as HumanoidObject;
        foreach (var weapon in humanoid.weaponList)
        {
            if (weapon is MeleeWeapon)
                weapon.damageMultiple -= addDamageRatio;
        }
    }
}
