/*
 * Base for timed buffs that change each of the target's weapons through the abstract AddWeapon and
 * RemoveWeapon. The change is applied to every listed weapon on cast, to weapons picked up later,
 * and undone on drops and on removal. Each step then calls UpdateCurrentWeapon so the current
 * weapon shows the change.
 */
using UnityEngine;

public abstract class BuffSetupWeapon : Buff
{
    protected abstract void AddWeapon(Weapon weapon);
    protected abstract void RemoveWeapon(Weapon weapon);

    public BuffSetupWeapon(float duration)
    {
        this.duration = duration;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        
        foreach (var w in (target as HumanoidObject).weaponList)
        {
            AddWeapon(w);
        }

        (target as PlayerObject).UpdateCurrentWeapon();
        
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
        
        foreach (var w in (target as HumanoidObject).weaponList)
        {
            RemoveWeapon(w);
        }

        (target as PlayerObject).UpdateCurrentWeapon();
    }
}
