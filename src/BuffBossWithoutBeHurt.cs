/*
 * Stays on the target only until the target takes damage. Remove is subscribed to OnBeDamage on
 * cast and unsubscribed on removal, so the first damage event removes the buff.
 */
using UnityEngine;

public class BuffBossWithoutBeHurt : Buff
{
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        target.OnBeDamage += Remove;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.OnBeDamage -= Remove;
    }

    private void Remove(DamageInfo info)
    {
        target.RemoveBuff(this);
    }
    
}
