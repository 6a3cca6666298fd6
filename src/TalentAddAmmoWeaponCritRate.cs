/*
 * Talent that raises the crit rate of ranged weapons by a fixed amount through the
 * TalentBuffWeapon hooks.
 */
using UnityEngine;

public class TalentAddAmmoWeaponCritRate : TalentBuffWeapon
{

    private float addCritRate;

    public TalentAddAmmoWeaponCritRate(float addCritRate)
    {
        this.addCritRate = addCritRate;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        // For example a crit rate of 0.1 plus 0.05 gives 0.15; removal subtracts the same amount.
        if(weapon is RangedWeapon)
            weapon.NetworkcritRate = weapon.critRate + addCritRate;
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        if (weapon is RangedWeapon)
            weapon.NetworkcritRate = weapon.critRate - addCritRate;
    }
}
