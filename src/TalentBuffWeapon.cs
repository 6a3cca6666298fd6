/*
 * Template for talents that modify weapons one at a time. Subclasses supply AddWeapon and
 * RemoveWeapon. This class applies AddWeapon to every weapon of the humanoid target on cast and to
 * each picked-up weapon. It applies RemoveWeapon on drop and to every listed weapon on removal.
 * The player's current weapon is refreshed after each change so the new values take effect.
 */
using UnityEngine;

public abstract class TalentBuffWeapon :TalentBuff {

    protected abstract void AddWeapon(Weapon weapon);
    protected abstract void RemoveWeapon(Weapon weapon);

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        AddAllWeapon();
        return true;
    }
    public override void OnAddWeapon(Weapon weapon)
    {
        AddWeapon(weapon);
        (target as PlayerObject).UpdateCurrentWeapon();
    }

    public override void OnDropWeapon(Weapon weapon)
    {
        RemoveWeapon(weapon);
        (target as PlayerObject).UpdateCurrentWeapon();
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        // Runs after base removal; if target is null by then, RemoveAllWeapon does nothing.
        RemoveAllWeapon();
    }

    protected void AddAllWeapon()
    {
        // With no target, nothing is applied and no refresh happens.
        if (target == null)
            return;
        var humanoid = target as HumanoidObject;
        foreach (var weapon in humanoid.weaponList)
        {
            AddWeapon(weapon);
        }

        // Only player targets get the current-weapon refresh.
        if (target is PlayerObject)
            (target as PlayerObject).UpdateCurrentWeapon();
    }

    protected void RemoveAllWeapon()
    {
        if (target == null)
            return;

        var humanoid = target as HumanoidObject;
        foreach (var weapon in humanoid.weaponList)
        {
            RemoveWeapon(weapon);
        }

        if (target is PlayerObject)
            (target as PlayerObject).UpdateCurrentWeapon();
    }

}
