/*
 * Base for resident buffs that act through the target's weapons. Subclasses define AddWeapon and
 * RemoveWeapon for one weapon; this class calls them for the whole weaponList on cast and removal,
 * and for a single weapon on pickup and drop. A player's current weapon is refreshed after each
 * change. Subclasses change a value by calling RemoveAllWeapon, updating it, then AddAllWeapon, so
 * every weapon is rebuilt.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public abstract class ResidentBuffWeapon : ResidentBuff
{
    protected abstract void AddWeapon(Weapon weapon);
    protected abstract void RemoveWeapon(Weapon weapon);

    public override bool OnCast(CreatureObject target)
    {
        // Weapons are only touched after the base cast succeeds.
        if (!base.OnCast(target)) return false;
        AddAllWeapon();
        return true;
    }

    public override void OnAddWeapon(Weapon weapon)
    {
        AddWeapon(weapon);
        // Only players have a current weapon to refresh; other humanoids just get the weapon buff.
        if (target is PlayerObject)
        {
            (target as PlayerObject).UpdateCurrentWeapon();
        }
    }

    public override void OnDropWeapon(Weapon weapon)
    {
        RemoveWeapon(weapon);
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        // Weapon buffs are detached after the base removal steps.
        RemoveAllWeapon();
        if (target is PlayerObject)
        {
            (target as PlayerObject).UpdateCurrentWeapon();
        }
    }

    /// <summary>
    /// Does nothing before a target is set.
    /// </summary>
    protected void AddAllWeapon()
    {
        if (target == null)
        {
            return;
        }
        // The target is read through an as-cast, so it must be a HumanoidObject.
        foreach (Weapon weapon in (target as HumanoidObject).weaponList)
        {
            AddWeapon(weapon);
        }
        if (target is PlayerObject)
        {
            (target as PlayerObject).UpdateCurrentWeapon();
        }
    }

    protected void RemoveAllWeapon()
    {
        if (target == null)
        {
            return;
        }
        foreach (Weapon weapon in (target as HumanoidObject).weaponList)
        {
            RemoveWeapon(weapon);
        }
        if (target is PlayerObject)
        {
            (target as PlayerObject).UpdateCurrentWeapon();
        }
    }
}
