/*
 * Gives each weapon a WeaponBuffAddRange and takes it off again by type, with no parameters.
 */
using UnityEngine;
using NorbeVex;

public class BuffAddWeaponRange : ResidentBuffWeapon
{
    protected override void AddWeapon(Weapon weapon)
    {
        weapon.AddBuff(new WeaponBuffAddRange());
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        weapon.RemoveBuff<WeaponBuffAddRange>();
    }
}
