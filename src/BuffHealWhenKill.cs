/*
 * Unique weapon buff for player targets that attaches a WeaponBuffHealHpAppleMan, built from
 * probability and healValue, to every weapon.
 */
using Mirror;
using UnityEngine;

public class BuffHealWhenKill : ResidentBuffWeapon
{
    private float probability = 0.2f;

    private float healValue = 1;

    public BuffHealWhenKill()
    {
        isUnique = true;
    }

    protected override bool IsBuffValid(CreatureObject target)
    {
        // Non-player targets are rejected before the base checks run.
        if (!(target is PlayerObject))
        {
            return false;
        }
        else
        {
            return base.IsBuffValid(target);
        }
    }

    protected override void AddWeapon(Weapon weapon)
    {
        var buff = new WeaponBuffHealHpAppleMan(probability, healValue);
        weapon.AddBuff(buff);
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        // Removes by type rather than by a stored instance.
        weapon.RemoveBuff<WeaponBuffHealHpAppleMan>();
    }

    public float Probability
    {
        get { return probability; }
        // Setting either value detaches the weapon buffs, stores the new value, then reattaches,
        // so every weapon carries fresh copies built with the new numbers.
        set
        {
            RemoveAllWeapon();
            probability = value;
            AddAllWeapon();
        }
    }

    public float HealValue
    {
        get { return healValue; }
        set
        {
            RemoveAllWeapon();
            healValue = value;
            AddAllWeapon();
        }
    }
}
