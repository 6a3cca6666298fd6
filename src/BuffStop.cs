/*
 * Stops the target from moving for a duration. The buff does not land on targets that ignore
 * forced buffs or cannot be hurt.
 */
using UnityEngine;

/// <summary>
/// 禁锢
/// </summary>
public class BuffStop : Buff 
{
    public BuffStop(float duration)
    {
        isUnique = true;
        this.duration = duration;
        fxName= GlobalConstant.KeyFXStop;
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
        // The key is the same fixed text for every instance, so SetCanMove on removal releases the
        // hold under that one shared key.
        target.SetCanNotMove("BuffStop");
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.SetCanMove("BuffStop");
    }

    public override void BeforeKilled()
    {
        base.BeforeKilled();
        // The buff removes itself on death, so the move block is released.
        target.RemoveBuff(this);
    }
}
