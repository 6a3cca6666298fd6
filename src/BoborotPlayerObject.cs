/*
 * Chooses Spine animation names for a character whose skeleton may lack the generic names. Each
 * method first checks whether the skeleton data contains the name the base class gives and uses
 * that name if it does. Otherwise it falls back to names chosen by the current weapon's hold mode,
 * or to an empty string for head-held weapons.
 */
using UnityEngine;

using NorbeVex;

public class BoborotPlayerObject : PlayerObject
{
    public override string GetAttackAnimation(Weapon weapon)
    {
        // Melee weapons and delayed attack timings are checked before hold mode, so a two-handed
        // melee weapon gets "melee_attack_down" rather than "ranged_twohands_attack".
        if (spine.skeleton.Data.FindAnimation(base.GetAttackAnimation(weapon)) != null)
            return base.GetAttackAnimation(weapon);
        if (CurrentWeapon.holdMode == HoldMode.head) return "";
        if (CurrentWeapon is MeleeWeapon || CurrentWeapon.attackTime == Weapon.AttackTime.delay || CurrentWeapon.attackTime == Weapon.AttackTime.endDelay)
            return "melee_attack_down";
        if (CurrentWeapon.holdMode == HoldMode.twohands)
            return "ranged_twohands_attack";
        if (CurrentWeapon.holdMode == HoldMode.onehand)
            return "ranged_onehand_attack";
        return base.GetAttackAnimation(weapon);
    }

    /// <summary>姿态，站立</summary>
    public override string GetIdleAnimation(Weapon weapon)
    {
        // Only the base name is checked against the skeleton; the fallback names below are
        // returned without any lookup.
        if (spine.skeleton.Data.FindAnimation(base.GetIdleAnimation(weapon)) != null)
            return base.GetIdleAnimation(weapon);
        if (CurrentWeapon.holdMode == HoldMode.head) return "";
        if (CurrentWeapon is MeleeWeapon)
            return "melee_idle";
        if (CurrentWeapon.holdMode == HoldMode.onehand)
            return "ranged_onehand_idle";
        if (CurrentWeapon.holdMode == HoldMode.twohands)
            return "ranged_twohands_idle";
        return base.GetIdleAnimation(weapon);
    }

    public override string GetReloadAnimation(Weapon weapon)
    {
        if (spine.skeleton.Data.FindAnimation(base.GetReloadAnimation(weapon)) != null)
            return base.GetReloadAnimation(weapon);
        if (CurrentWeapon.holdMode == HoldMode.head) return "";
        if (CurrentWeapon.holdMode == HoldMode.onehand)
            return "ranged_onehand_reload";
        if (CurrentWeapon.holdMode == HoldMode.twohands)
            return "ranged_twohands_reload";
        return base.GetIdleAnimation(weapon);
    }
}
