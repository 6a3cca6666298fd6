/*
 * Base class for buffs attached to a weapon. OnCast stores the weapon in target, and subclasses
 * override the empty hooks for update, attack, reload and damage-object spawn events.
 */
using SimpleJSON;
using UnityEngine;

public abstract class WeaponBuff
{
    public Weapon target;
    public bool IsWeaponIncreaseBuff { get; set; }
    public Sprite GetSprite()
    {
        // The sprite path is built from ToString(); if no texture is found, an error is logged and
        // null is returned.
        var s = Resources.Load<Sprite>("Textures/WeaponBuff/" + ToString());
        if (s == null)
        {
            Debug.LogError("缺少贴图：" + ToString());
        }

        return s;
    }
    
    public virtual string GetInfo(string keyName)
    {
        // With the default Level of 1, the key becomes keyName + "_info_1".
        return I2.Loc.LocalizationManager.GetTranslation(keyName + "_info_" + Level);
    }
    public int Level
    {
        get;
        set;
    } = 1;

    public virtual bool OnCast(Weapon target)
    {
        this.target = target;
        return true;
    }

    public virtual void OnRemove()
    {

    }
    public virtual void OnUpdate() { }
    public virtual void OnAttack(AttackInfo info) { }
    public virtual void OnAttackAfter(AttackInfo info) { }
    public virtual void OnDamageEntitySpawn(DamageObject dmg) { }
    public virtual void OnReload() { }
    public virtual void OnReloadFinish() { }
    public static WeaponBuff Deserialize(JSONNode json)
    {
        return BuffCreater.GetBuff<WeaponBuff>(json);
    }
}
