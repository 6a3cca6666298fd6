/*
 * Poison DoT that ticks every 3 seconds and does not land on a target that has BuffImmunePoison.
 */
using UnityEngine;

public class BuffDOTPoison : BuffDOT
{
    public BuffDOTPoison(float tickDamage, int tick) : base(tickDamage, tick)
    {
        attribute = NorbeVex.DamageAttribute.Poison;
        fxName = GlobalConstant.KeyFXPoison;
        tickDuration = 3f;
    }

    protected override bool IsBuffValid(CreatureObject target)
    {
        if (target.IsBuffExsit<BuffImmunePoison>())
        {
            return false;
        }
        return base.IsBuffValid(target);
    }

    /// <summary>
    /// 合并效果，伤害=剩余摧毁伤害+新的伤害
    /// </summary>
    /// <param name="sameBuff"></param>
    public override void Merge(Buff sameBuff)
    {
        // The damage still owed is read before base.Merge resets tickCounter; with 4 ticks, 1
        // dealt and 10 each, 30 is left, and a new (5, 3) gives 30/3+5 = 15 per tick for 3 ticks.
        BuffDOT dot = sameBuff as BuffDOT;
        float leftDamage = (tick - tickCounter) * tickDamage;
        base.Merge(sameBuff);
        tickDamage = leftDamage / dot.tick + dot.tickDamage;
        tick = dot.tick;
    }
}
