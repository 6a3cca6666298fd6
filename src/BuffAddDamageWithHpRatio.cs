/*
 * Raises the player's damage multiplier, and each listed weapon's multiplier, by an amount picked
 * from the player's state, and recomputes it whenever the player's HP changes. UpdateDamage first
 * takes off the previous amount through RemoveDamage, then picks the new one, applies it, and
 * refreshes the current weapon and the FX. Weapons picked up or dropped later get the same
 * addDamageRatio through OnAddWeapon and OnDropWeapon.
 */
using UnityEngine;

public class BuffAddDamageWithHpRatio : ResidentBuff
{
    private float addDamageRatio;

    private System.Action<float, float> onHpChangedCallback;
    
    public BuffAddDamageWithHpRatio()
    {
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        UpdateDamage();
        // The lambda is kept in a field because -= in OnRemoveInside only unsubscribes this same
        // delegate instance; both HP arguments are ignored.
        onHpChangedCallback = (x, y) => { UpdateDamage(); };

        (target as PlayerObject).OnHPChanged += onHpChangedCallback;
        return true;
    }

    public override void OnAddWeapon(Weapon weapon)
    {
        weapon.damageMultiple += addDamageRatio;
    }

    public override void OnDropWeapon(Weapon weapon)
    {
        weapon.damageMultiple -= addDamageRatio;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        RemoveDamage();
        (target as PlayerObject).OnHPChanged -= onHpChangedCallback;
    }

    private void UpdateDamage()
    {
        // Taking the old amount off first stops repeated HP changes from stacking; for example, a
        // 0.5 added earlier is removed before 0 or 0.5 is added again.
        RemoveDamage();

        // 胖哒额外的加伤
        var pandaa = target as PandaaPlayerObject;
        // The bamboo state wins over HP; otherwise HpRatio 0.2 gives 0.5 and 0.6 gives 0, with the
        // FX cleared.
        if (pandaa.IsBamboo)
        {
            addDamageRatio = 1.0f;
            fxName = GlobalConstant.KeyFXAddDamagePandaaS;
        }
        else if (target.HpRatio <= 0.25f)
        {
            addDamageRatio = 0.5f;
            fxName = GlobalConstant.KeyFXAddDamagePandaaS;
        }
        else
        {
            addDamageRatio = 0;
            fxName = null;
        }
        foreach (var w in (target as HumanoidObject).weaponList)
        {
            w.damageMultiple += addDamageRatio;
        }

        target.DamageMultiple += addDamageRatio;
        pandaa.UpdateCurrentWeapon();
        ShowFX();

    }

    private void RemoveDamage()
    {
        foreach (var w in (target as HumanoidObject).weaponList)
        {
            w.damageMultiple -= addDamageRatio;
        }

        target.DamageMultiple -= addDamageRatio;
        HideFX();
    }



}
