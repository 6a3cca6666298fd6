/*
 * Talent that attaches a WeaponBuffCooldownSkillWhenHit_Emy with a fixed value to each weapon of a
 * humanoid. It does so for all listed weapons on cast and for each weapon as it is added. The buff
 * is taken off on drop, and from all listed weapons on removal.
 */
using UnityEngine;

public class TalentHealItemCDSpeedWhenHit : TalentBuff {

    float value;

    public TalentHealItemCDSpeedWhenHit(float value)
    {
        this.value = value;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;

        var humanoid = target as HumanoidObject;
        foreach(var weapon in humanoid.weaponList)
        {
            // A new buff instance is created per weapon, so weapons never share one.
            weapon.AddBuff(new WeaponBuffCooldownSkillWhenHit_Emy(value));
        }

        return true;
    }
    public override void OnAddWeapon(Weapon weapon)
    {
        base.OnAddWeapon(weapon);
        weapon.AddBuff(new WeaponBuffCooldownSkillWhenHit_Emy(value));
    }

    public override void OnDropWeapon(Weapon weapon)
    {
        base.OnDropWeapon(weapon);
        // Removal goes by buff type rather than by the instance created here.
        weapon.RemoveBuff<WeaponBuffCooldownSkillWhenHit_Emy>();
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        var humanoid = target as HumanoidObject;
        foreach (var weapon in humanoid.weaponList)
        {
            weapon.RemoveBuff<WeaponBuffCooldownSkillWhenHit_Emy>();
        }
    }

}
