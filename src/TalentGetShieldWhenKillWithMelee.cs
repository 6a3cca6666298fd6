/*
 * Talent that gives each melee weapon a WeaponBuffGetShieldWhenKill carrying the current ratio. It
 * keeps one buff per weapon in a dictionary so it can remove exactly that instance on drop or
 * removal.
 */
using System.Collections.Generic;
using UnityEngine;

public class TalentGetShieldWhenKillWithMelee : TalentBuffWeapon {

    float ratio;

    Dictionary<Weapon, WeaponBuff> data = new Dictionary<Weapon, WeaponBuff>();

    public TalentGetShieldWhenKillWithMelee(float ratio)
    {
        this.ratio = ratio;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        if(weapon.type == Weapon.Type.melee)
        {
            var buff = new WeaponBuffGetShieldWhenKill(ratio, 1);
            // A weapon must not already be tracked, since Dictionary.Add throws on a duplicate
            // key.
            data.Add(weapon, buff);
            weapon.AddBuff(buff);
        }
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        if(weapon.type == Weapon.Type.melee && data.ContainsKey(weapon))
        {
            weapon.RemoveBuff(data[weapon]);
            data.Remove(weapon);
        }
    }

    /// <summary>
    /// Strips every weapon buff, changes the ratio, then re-adds buffs, because each existing buff
    /// got its own copy of the old float. For example a ratio of 0.1 upgraded by 0.05 gives new
    /// buffs at 0.15.
    /// </summary>
    public void Upgrade(float addValue)
    {
        RemoveAllWeapon();
        ratio += addValue;
        AddAllWeapon();
    }
}
