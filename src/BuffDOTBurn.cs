/*
 * Fire DoT that ticks every 2 seconds. Its per-tick damage is a share of the target's HpMax, fixed
 * at cast time: a sixtieth for bosses, a twenty-fifth for leaders, and a quarter otherwise.
 */
using UnityEngine;

public class BuffDOTBurn : BuffDOT
{
    public BuffDOTBurn(int tick) : base(0, tick)
    {
        attribute = NorbeVex.DamageAttribute.Fire;
        fxName = GlobalConstant.KeyFXBurn;
        tickDuration = 2;
    }

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        if(target.IsBoss)
            tickDamage = target.HpMax / 60;
        else if (target.IsLeader)
            tickDamage = target.HpMax / 25;
        else
            tickDamage = target.HpMax / 4; // 最大血量的1/4
        return true;
    }
}
