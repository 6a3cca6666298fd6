/*
 * Gives each weapon of the buffed humanoid its own WeaponBuff built from a config definition, and
 * keeps a per-weapon map so that exact instance can be detached later. ResidentBuffWeapon calls
 * AddWeapon and RemoveWeapon on cast, pickup, drop and removal. A separate sample instance is
 * never attached to a weapon; it only supplies info text at the current level.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using SimpleJSON;
using NorbeVex;

public class BuffAddWeaponBuff : ResidentBuffWeapon
{
    public string BuffKey { get; private set; }

    public int Level { get; private set; }

    public int Index { get; set; }

    public string ClassName { get { return define.ClassName; } }

    public static Sprite GetSprite(string className)
    {
        var sprite = Resources.Load<Sprite>("Textures/WeaponBuff/" + className);
        if (sprite == null)
        {
            Debug.LogError("缺少贴图：" + className);
        }
        return sprite;
    }

    public Sprite GetSprite()
    {
        return GetSprite(define.ClassName);
    }

    public string GetInfo()
    {
        return sampleBuff.GetInfo(define.Key);
    }

    private WeaponBuffDefine define;

    /// <summary>
    /// Maps each weapon to the instance attached to it, so RemoveWeapon detaches that exact object.
    /// </summary>
    private Dictionary<Weapon, WeaponBuff> data = new Dictionary<Weapon, WeaponBuff>();

    private WeaponBuff sampleBuff;

    /// <summary>
    /// The key must match an entry in the WeaponBuff config; otherwise Find yields null and the
    /// other constructor fails when it reads define.Key.
    /// </summary>
    public BuffAddWeaponBuff(string key, int level = 1, int index = -1) : this(GameManager.GetManager<DataManager>().config.WeaponBuff.Find(x => { return x.Key == key; }), level, index) { }

    public BuffAddWeaponBuff(WeaponBuffDefine define, int level = 1, int index = -1)
    {
        this.define = define;
        BuffKey = define.Key;
        Level = level;
        Index = index;
        this.sampleBuff = WeaponBuff.Deserialize(define.ClassName);
        sampleBuff.Level = level;
    }

    protected override void AddWeapon(Weapon weapon)
    {
        // Each weapon gets a fresh instance, so levels and state are not shared between weapons.
        var buff = WeaponBuff.Deserialize(define.ClassName);
        buff.IsWeaponIncreaseBuff = true;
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

    public void Upgrade(int value = 1)
    {
        // Removal runs before Level changes so the old instances are detached; AddAllWeapon then
        // attaches new ones at the new level, e.g. Level 1 with Upgrade() becomes 2.
        RemoveAllWeapon();
        Level += value;
        AddAllWeapon();
        sampleBuff.Level = Level;
    }

    protected override object[] GetSerializeVarArray()
    {
        // Key, level and slot index are serialized in this order.
        return new object[] { BuffKey, Level, Index };
    }
}
