/*
 * Overrides the AddWeapon and RemoveWeapon of ResidentBuffWeapon to raise a weapon's attack-rate
 * multiplier by changeValue and then lower it by the same amount.
 */
using UnityEngine;

public class BuffAddWeaponAttackRate : ResidentBuffWeapon
{
    private float changeValue;

    protected override object[] GetSerializeVarArray()
    {
        return new object[] { changeValue };
    }

    public BuffAddWeaponAttackRate(float value)
    {
        changeValue = value;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        // The new value is built from the current attackRateMultiple, so the change is relative
        // and RemoveWeapon can take exactly the same amount off.
        weapon.NetworkattackRateMultiple = weapon.attackRateMultiple + changeValue;
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        weapon.NetworkattackRateMultiple = weapon.attackRateMultiple - changeValue;
    }
}
