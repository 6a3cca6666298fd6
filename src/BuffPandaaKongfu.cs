/*
 * For a PandaaPlayerObject only, puts the player into rage with the given attack cool-down and
 * raises moveSpeedInitial by addSpeed. On removal it cancels the rage and subtracts the same
 * addSpeed. Changing the initial speed, rather than going through ChangeMoveSpeed, means the
 * amount undone is exactly the amount that was added.
 */
using UnityEngine;

public class BuffPandaaKongfu : Buff
{
    private float addSpeed;
    private float attackCoolDown;
    
    public BuffPandaaKongfu(float addSpeed, float duration, float attackCoolDown)
    {
        this.duration = duration;
        this.addSpeed = addSpeed;
        this.attackCoolDown = attackCoolDown;
        isUnique = true;
    }

    protected override bool IsBuffValid(CreatureObject target)
    {
        if (!(target is PandaaPlayerObject))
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
        (target as PandaaPlayerObject).Rage(attackCoolDown);
        target.moveSpeedInitial += addSpeed;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        (target as PandaaPlayerObject).CancelRage();
        target.moveSpeedInitial -= addSpeed;
    }
}
