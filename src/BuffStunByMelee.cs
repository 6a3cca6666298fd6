/*
 * Stuns the target for effectDuration seconds and keeps the buff for a cool-down, in the same way
 * as BuffStun but with no FX name set. Its stun key starts with its own class name plus ID, so it
 * is held and released apart from a BuffStun on the same target.
 */
using UnityEngine;


public class BuffStunByMelee : Buff
{
    protected float effectDuration;
    protected bool hadHeal;

    public BuffStunByMelee(float effectDuration, float coolDown)
    {
        isUnique = true;
        this.effectDuration = effectDuration;
        // The buff lasts for the stun time plus the cool-down; for example, 1 and 2 give 3
        // seconds.
        duration = effectDuration + coolDown;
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
        target.Stun("BuffStunByMelee" + ID, true);
        return true;
    }

    public override void Update(float time)
    {
        base.Update(time);
        // Once durationTimer passes effectDuration, the stun is released early, and hadHeal stops
        // this from happening again.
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
        // Removing the buff before the effect time has run out still releases the stun.
        if (!hadHeal)
        {
            Heal();
        }
    }


    private void Heal()
    {
        target.HealStun("BuffStunByMelee" + ID, true);
        hadHeal = true;
        HideFX();
    }

}
