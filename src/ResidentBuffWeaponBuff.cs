/*
 * Attaches a WeaponBuff deserialized from BuffKey at a fixed Level to every weapon of the target,
 * with a per-weapon map to detach each instance again.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using SimpleJSON;
using NorbeVex;

public class ResidentBuffWeaponBuff : ResidentBuffWeapon
{
    public string BuffKey { get; private set; }

    public int Level{ get; private set; }

    private Dictionary<Weapon, WeaponBuff> data = new Dictionary<Weapon, WeaponBuff>();

    public ResidentBuffWeaponBuff(string buffKey, int level = 1)
    {
        BuffKey = buffKey;
        Level = level;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        // Each weapon gets a fresh instance from the key, so weapons share no buff state.
        var buff = WeaponBuff.Deserialize(BuffKey);
        buff.Level = Level;
        data.Add(weapon, buff);
        weapon.AddBuff(buff);
    }

    protected override void RemoveWeapon(Weapon weapon)
    {
        // Expects the weapon to have gone through AddWeapon; the dictionary indexer throws for an
        // unknown weapon.
        weapon.RemoveBuff(data[weapon]);
        data.Remove(weapon);
    }

    protected override object[] GetSerializeVarArray()
    {
        // Key and level are serialized in this order.
        return new object[] { BuffKey, Level };
    }
}
