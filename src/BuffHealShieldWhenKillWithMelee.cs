/*
 * Attaches a WeaponBuffGetShieldWhenKill to each melee weapon of the target and keeps a per-weapon
 * map to detach it again.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using SimpleJSON;

public class BuffHealShieldWhenKillWithMelee : ResidentBuffWeapon
{
    private Dictionary<Weapon, WeaponBuff> data = new Dictionary<Weapon, WeaponBuff>();

    protected override void AddWeapon(Weapon weapon)
    {
        // Weapons of any other type are skipped and never enter data.
        if (weapon.type == Weapon.Type.melee)
        {
            var buff = new WeaponBuffGetShieldWhenKill(0.1f, 1);
            data.Add(weapon, buff);
            weapon.AddBuff(buff);
        }
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        // The ContainsKey check makes dropping a weapon that never received the buff a no-op.
        if (weapon.type == Weapon.Type.melee && data.ContainsKey(weapon))
        {
            weapon.RemoveBuff(data[weapon]);
            data.Remove(weapon);
        }
    }
}
