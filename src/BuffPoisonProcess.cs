/*
 * Builds up poison: stacking adds duration, and once the time left reaches 3 seconds the buff
 * turns into a one-tick BuffDOTPoison. Ratio is the time left divided by 3. The FX name is set
 * only on the server.
 */
using Mirror;
using UnityEngine;

public class BuffPoisonProcess : Buff
{
    private float damage;

    public float Ratio => (duration - durationTimer) / PoisonDuration;

    private readonly float PoisonDuration = 3.0f;

    public BuffPoisonProcess(float damage, float duration)
    {
        this.damage = damage;
        this.duration = duration;
        if (NetworkServer.active)
        {
            fxName = GlobalConstant.KeyFXPoisonProcess;
        }
    }

    public override void Merge(Buff sameBuff)
    {
        // 持续时间叠加，伤害取后者
        BuffPoisonProcess poisonProcess = sameBuff as BuffPoisonProcess;
        // Duration adds up and damage takes the newest value; with duration 2, 0.5 passed and 2
        // more, 3.5 is left, so Ratio is about 1.17 and the poison lands.
        duration += poisonProcess.duration;
        damage = poisonProcess.damage;
        if (NetworkServer.active && Ratio >= 1)
        {
            target.AddBuff(new BuffDOTPoison(damage, 1));
            target.RemoveBuff(this);
        }
    }

    protected override bool IsBuffValid(CreatureObject target)
    {
        // It does not build on a target that is already poisoned, cannot be hurt, or is immune to
        // poison.
        if (target.IsBuffExsit<BuffDOTPoison>() || target.CanNotBeHurt || target.IsBuffExsit<BuffImmunePoison>())
        {
            return false;
        }
        return base.IsBuffValid(target);
    }

    public override void BeforeKilled()
    {
        base.BeforeKilled();
        target.RemoveBuff(this);
    }
}
