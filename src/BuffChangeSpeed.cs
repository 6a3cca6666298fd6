/*
 * Changes the target's move speed for a duration and undoes the change on removal.
 */
using UnityEngine;

public class BuffChangeSpeed : ResidentBuff
{
    private float changePercent;

    public BuffChangeSpeed(float percent, float duration)
    {
        changePercent = percent;
        this.duration = duration;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        // The value ChangeMoveSpeed returns replaces the requested percent, and its negation is
        // what OnRemoveInside passes back, so the undo matches what the call reported.
        changePercent = target.ChangeMoveSpeed(changePercent);
        return true;
    }
    
    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.ChangeMoveSpeed(-changePercent);
    }
}
