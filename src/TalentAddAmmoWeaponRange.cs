/*
 * Talent that extends the range of ranged weapons by a fixed amount. It is applied and reversed
 * through the TalentBuffWeapon add and remove hooks.
 */
using UnityEngine;

public class TalentAddAmmoWeaponRange : TalentBuffWeapon
{
    private float addRange;

    public TalentAddAmmoWeaponRange(float addRange)
    {
        this.addRange = addRange;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        if (weapon is RangedWeapon)
            weapon.Networkrange = weapon.range + addRange;
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        if (weapon is RangedWeapon)
            weapon.Networkrange = weapon.range - addRange;
    }
}
