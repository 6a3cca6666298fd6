/*
 * Deals damage in ticks, one every tickDuration seconds, until tick ticks have been dealt, and
 * then removes itself. Update keeps the timer and calls OnTick, which damages the target and
 * counts the tick. Merge restarts the count, and subclasses set the attribute, FX and timing.
 */
using UnityEngine;

public class BuffDOT : Buff
{
    protected NorbeVex.DamageAttribute attribute;
    public float tickDamage;
    public int tick;
    public int tickCounter;
    protected float tickDuration = 2.5f;
    private float tickTimer;

    public BuffDOT(float tickDamage, int tick)
    {
        this.tickDamage = tickDamage;
        this.tick = tick;
        tickCounter = 0;
        isUnique = true;
    }

    protected override bool IsBuffValid(CreatureObject target)
    {
        // A target that cannot be hurt does not take the buff at all.
        if (target.CanNotBeHurt)
        {
            return false;
        }
        return base.IsBuffValid(target);
    }

    public override void Update(float time)
    {
        base.Update(time);
        tickTimer += time;
        // The timer goes back to 0 rather than keeping the leftover; with tick 3 and 2.5 seconds,
        // damage falls near 2.5, 5 and 7.5 seconds, and the buff is then removed.
        if (tickCounter < tick && tickTimer >= tickDuration)
        {
            OnTick();
            tickTimer = 0;
            if (tickCounter >= tick && target != null)
            {
                target.RemoveBuff(this);
            }
        }
    }

    public override void Merge(Buff sameBuff)
    {
        base.Merge(sameBuff);
        // Resetting both timers means a reapplied DoT runs its full tick count again from the
        // start.
        durationTimer = 0;
        tickCounter = 0;
    }

    public virtual void OnTick()
    {
        DamageInfo info = new DamageInfo();
        info.damage = tickDamage;
        info.attribute = attribute;
        if (target.Faction == Faction.Player)
        {
            // Player-faction targets take 1 damage per tick, whatever tickDamage is.
            info.damage = 1;
        }
        target.OnDamage(info);
        tickCounter++;
    }

    public override void BeforeKilled()
    {
        base.BeforeKilled();
        target.RemoveBuff(this);
    }
}
