/*
 * Adds the integer changeValue to a weapon's StarRate in AddWeapon and subtracts it in
 * RemoveWeapon, so the two hooks cancel out. GetSerializeVarArray returns the constructor's value.
 */
using UnityEngine;
using NorbeVex;

public class BuffAddWeaponStarRate : ResidentBuffWeapon
{
    private int changeValue;
    protected override object[] GetSerializeVarArray()
    {
        return new object[] { changeValue };
    }

    public BuffAddWeaponStarRate(int value)
    {
        changeValue = value;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        weapon.StarRate += changeValue;
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        weapon.StarRate -= changeValue;
    }
}
