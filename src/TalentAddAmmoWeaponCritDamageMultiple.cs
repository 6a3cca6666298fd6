/*
 * Talent that raises the crit damage multiple of ranged weapons by a fixed amount. It is applied
 * and undone through the TalentBuffWeapon add and remove hooks.
 */
using UnityEngine;

public class TalentAddAmmoWeaponCritDamageMultiple : TalentBuffWeapon
{
    private float addCritDamageMultiple;

    public TalentAddAmmoWeaponCritDamageMultiple(float addCritDamageMultiple)
    {
        this.addCritDamageMultiple = addCritDamageMultiple;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        // Other weapon types are skipped in both directions, so adding and removing stay
        // symmetric.
        if (weapon is RangedWeapon)
            weapon.critDamageMultiple += addCritDamageMultiple;
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        if (weapon is RangedWeapon)
            weapon.critDamageMultiple -= addCritDamageMultiple;
    }
}
