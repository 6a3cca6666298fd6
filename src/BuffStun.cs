/*
 * Stuns the target for effectDuration seconds and keeps the buff for a further cool-down. OnCast
 * plays the hit animation and stuns under a key built from ID. Heal releases that stun and hides
 * the FX once, guarded by hadHeal, when the effect time passes in Update or on removal or death.
 */
using UnityEngine;


/// <summary>
/// 霹雳套雷劈出来的眩晕
/// </summary>
public class BuffStun : Buff
{
    protected float effectDuration;
    protected bool hadHeal;

    public BuffStun(float effectDuration, float coolDown)
    {
        isUnique = true;
        this.effectDuration = effectDuration;
        // With effectDuration 1.5 and coolDown 3, the stun ends once about 1.5 seconds have passed
        // and the buff is gone after 4.5 seconds.
        duration = effectDuration + coolDown;
        fxName = GlobalConstant.KeyFXStun;
    }

    protected override bool IsBuffValid(CreatureObject target)
    {
        if (target.IsIgnoreForceBuff || target.CanNotBeHurt)
        {
            return false;
        }
        return base.IsBuffValid(target);
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        target.PlayAnimation(2, "hited", false, true, false);
        target.Stun("BuffStun" + ID, true);
        return true;
    }

    public override void Update(float time)
    {
        base.Update(time);
        if (durationTimer > effectDuration && !hadHeal)
        {
            Heal();
        }
    }
    public override void BeforeKilled()
    {
        base.BeforeKilled();
        target.RemoveBuff(this);
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        // hadHeal prevents a second HealStun when the effect time already ran out before removal.
        if (!hadHeal)
        {
            Heal();
        }
    }



    private void Heal()
    {
        target.HealStun("BuffStun" + ID, true);
        hadHeal = true;
        HideFX();
    }
}
