/*
 * Talent that adds a fixed amount to the attack rate multiple of melee weapons only. It manages
 * weapons itself rather than through TalentBuffWeapon. It boosts all listed melee weapons on cast
 * and each melee weapon as it is added. It takes the amount back on drop, and from all listed
 * melee weapons on removal.
 */
using UnityEngine;

public class TalentAddMeleeWeaponAttackRate : TalentBuff {

    private float addAttackRateMultiple;

    public TalentAddMeleeWeaponAttackRate(float addAttackRateMultiple)
    {
        this.addAttackRateMultiple = addAttackRateMultiple;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        var humanoid = target as HumanoidObject;
        foreach (var weapon in humanoid.weaponList)
        {
            // Writes go through the networked setter; for example 1.0 with 0.25 becomes 1.25.
            if(weapon is MeleeWeapon)
                weapon.NetworkattackRateMultiple = weapon.attackRateMultiple + addAttackRateMultiple;
        }
        return true;
    }

    public override void OnAddWeapon(Weapon weapon)
    {
        if (weapon is MeleeWeapon)
            weapon.NetworkattackRateMultiple = weapon.attackRateMultiple + addAttackRateMultiple;
    }

    /// <summary>
    /// Dropping reverses the boost, so a weapon outside the list carries no bonus and is boosted
    /// once if picked up again.
    /// </summary>
    public override void OnDropWeapon(Weapon weapon)
    {
        if (weapon is MeleeWeapon)
            weapon.NetworkattackRateMultiple = weapon.attackRateMultiple - addAttackRateMultiple;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var humanoid = target as HumanoidObject;
        // Only weapons still listed are reverted, matching the per-weapon subtraction already done
        // on drop.
        foreach (var weapon in humanoid.weaponList)
        {
            if (weapon is MeleeWeapon)
                weapon.NetworkattackRateMultiple = weapon.attackRateMultiple - addAttackRateMultiple;
        }
    }



}
