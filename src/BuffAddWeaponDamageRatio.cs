/*
 * Adds changeRatio to a weapon's damageMultiple in AddWeapon and subtracts it in RemoveWeapon, so
 * the two hooks cancel out. GetSerializeVarArray returns the constructor's ratio.
 */
using UnityEngine;
using NorbeVex;
public class BuffAddWeaponDamageRatio : ResidentBuffWeapon
{
    private float changeRatio;
    protected override object[] GetSerializeVarArray()
    {
        return new object[] { changeRatio };
    }

    public BuffAddWeaponDamageRatio(float ratio)
    {
        changeRatio = ratio;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        weapon.damageMultiple += changeRatio;
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        weapon.damageMultiple -= changeRatio;
    }
}
