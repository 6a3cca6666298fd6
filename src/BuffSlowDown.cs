/*
 * Slows the target by a requested 40 percent for a duration. The value ChangeMoveSpeed returns is
 * stored and its negation is passed back on removal. Merging keeps the longer remaining time, and
 * the buff does not land on slow-immune targets or targets that ignore forced buffs.
 */
using UnityEngine;

public class BuffSlowDown : Buff
{
    private float changePercent;

    public BuffSlowDown(float duration)
    {
        changePercent = -40;
        this.duration = duration;
        fxName = GlobalConstant.KeyFXSpeedDown;
    }

    /// <summary>
    /// With 4 of 6 seconds passed, 2 are left, so a new 3 replaces them while a new 1 leaves 2.
    /// </summary>
    public override void Merge(Buff sameBuff)
    {
        base.Merge(sameBuff);
        // 根据剩下的时间和新来的时间长短，判断哪个时间更长
        duration = sameBuff.duration > duration - durationTimer ? sameBuff.duration : duration - durationTimer;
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
    }

    public override void BeforeKilled()
    {
        base.BeforeKilled();
        // The buff removes itself on death, so the slow is undone.
        target.RemoveBuff(this);
    }
}
