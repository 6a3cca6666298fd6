/*
 * Slows the target and turns it frozen if repeated casts bring its move speed to zero.
 * changePercent holds the total change ChangeMoveSpeed has reported, and removal undoes that
 * total. A frozen buff ignores further merges, holds a stun keyed by its ID, and releases the stun
 * on removal.
 */
using UnityEngine;

public class BuffFreeze : Buff
{
    public float changePercent;
    private bool isFrozon;

    public BuffFreeze(float changePercent, float duration)
    {
        isUnique = true;
        this.changePercent = changePercent;
        this.duration = duration;
        fxName = GlobalConstant.KeyFXSpeedDownCold;
    }

    public override void Merge(Buff sameBuff)
    {
        if (isFrozon)
        {
            return;
        }
        base.Merge(sameBuff);
        // Each merge applies the incoming slow and adds the returned amount to the running total
        // that removal will undo.
        changePercent += target.ChangeMoveSpeed((sameBuff as BuffFreeze).changePercent);
        // Keeps the longer of the time left and the new duration; with 4 of 6 seconds passed, a
        // new 3 wins over the 2 left.
        duration = sameBuff.duration > duration - durationTimer ? sameBuff.duration : duration - durationTimer;
        if (target.MoveSpeed == 0)
        {
            HideFX();
            isFrozon = true;
            // The key includes ID so that HealStun on removal releases this instance's stun.
            target.Stun("BuffFreeze" + ID, true);
            fxName = GlobalConstant.KeyFXFrozon;
            ShowFX();
        }
    }

    protected override bool IsBuffValid(CreatureObject target)
    {
        if (target.IsBuffExsit<BuffImmuneSlow>() || target.IsIgnoreForceBuff)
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
        changePercent = target.ChangeMoveSpeed(changePercent);
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.ChangeMoveSpeed(-changePercent);
        if (isFrozon)
        {
            target.HealStun("BuffFreeze" + ID, true);
        }
    }
    public override void BeforeKilled()
    {
        base.BeforeKilled();
        // The buff removes itself on death, so its speed change and any stun are undone.
        target.RemoveBuff(this);
    }
}
