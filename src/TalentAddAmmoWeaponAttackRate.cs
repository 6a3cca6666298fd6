/*
 * Talent that adds a fixed amount to the attack rate multiple of ranged weapons. The
 * TalentBuffWeapon base applies it to each held or picked-up weapon and subtracts it on drop or
 * removal.
 */
using UnityEngine;

public class TalentAddAmmoWeaponAttackRate : TalentBuffWeapon {

    private float addAttackRateMultiple;

    public TalentAddAmmoWeaponAttackRate(float addAttackRateMultiple)
    {
        this.addAttackRateMultiple = addAttackRateMultiple;
    }
    

    protected override void AddWeapon(Weapon weapon)
    {
        // For example a multiple of 1.0 with 0.2 added becomes 1.2, and removal brings it back to
        // 1.0.
        if (weapon is RangedWeapon)
            weapon.NetworkattackRateMultiple = weapon.attackRateMultiple + addAttackRateMultiple;
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        if (weapon is RangedWeapon)
            weapon.NetworkattackRateMultiple = weapon.attackRateMultiple - addAttackRateMultiple;
    }
}
