/*
 * Raises a weapon's critRate by changeValue in AddWeapon and lowers it by the same amount in
 * RemoveWeapon. Each write goes through NetworkcritRate and starts from the current critRate, so
 * the two cancel out.
 */
using UnityEngine;
public class BuffAddWeaponCritRate : ResidentBuffWeapon
{
    private float changeValue;
    protected override object[] GetSerializeVarArray()
    {
        return new object[] { changeValue };
    }

    public BuffAddWeaponCritRate(float value)
    {
        changeValue = value;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        weapon.NetworkcritRate = weapon.critRate + changeValue;
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        weapon.NetworkcritRate = weapon.critRate - changeValue;
    }
}
