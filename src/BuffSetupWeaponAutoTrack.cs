/*
 * Gives ranged weapons longer range, 0.4 more crit rate and a WeaponBuffAutoTrack, and takes all
 * three off again; other weapons are left alone.
 */
using UnityEngine;

public class BuffSetupWeaponAutoTrack : BuffSetupWeapon
{
    private float addRangeRatio;

    public BuffSetupWeaponAutoTrack(float duration, float addRange) : base(duration)
    {
        isUnique = true;
        addRangeRatio = addRange;
        fxName = GlobalConstant.KeyFXEmyTrack;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        if (weapon is RangedWeapon)
        {
            // The bonus is the defined Range times addRangeRatio; with Range 10 and ratio 0.5 it
            // is 5, or 3 for a weapon that is also a MeleeWeapon.
            float addRange = weapon.GetWeaponDefine().Range * addRangeRatio;
            if (weapon is MeleeWeapon)
            {
                addRange *= 0.6f;
            }
            weapon.Networkrange = weapon.range + addRange;
            weapon.NetworkcritRate = weapon.critRate + 0.4f;
            weapon.AddBuff(new WeaponBuffAutoTrack());
        }
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        if (weapon is RangedWeapon)
        {
            // The amount is worked out again from the weapon define, so the subtraction matches
            // the addition only while the defined Range and ratio stay the same.
            float addRange = weapon.GetWeaponDefine().Range * addRangeRatio;
            if (weapon is MeleeWeapon)
            {
                addRange *= 0.6f;
            }
            weapon.Networkrange = weapon.range - addRange;
            weapon.NetworkcritRate = weapon.critRate - 0.4f;
            weapon.RemoveBuff<WeaponBuffAutoTrack>();
        }
    }
}
