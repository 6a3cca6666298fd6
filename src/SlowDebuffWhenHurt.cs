/*
 * Slows the target by 30 percent when it is hurt, unless it has BuffImmuneSlow. The slow ends five
 * seconds after it started or when the buff is removed. Hits taken while already slowed neither
 * stack the slow nor extend its timer.
 */
using UnityEngine;


public class SlowDebuffWhenHurt : Buff {

    /// <summary>
    /// Passed to ChangeMoveSpeed as a percent change; the negative sign makes it a slowdown.
    /// </summary>
    float slowPercent = -30f;


    float speedChange = 0;
    float lastHurtTime = 0;
    bool isDebuff;
    public override void Update(float time)
    {
        base.Update(time);
        if (isDebuff && lastHurtTime + 5f < Time.time)
        {
            Reset();
        }
    }
    public override void OnHurt(DamageInfo dmgInfo)
    {
        if (target.IsBuffExsit<BuffImmuneSlow>())
            return;
        base.OnHurt(dmgInfo);
        Debuff();
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        Reset();
    }

    void Debuff()
    {

        if (isDebuff)
            return;
        isDebuff = true;
        // ChangeMoveSpeed's return value is accumulated so Reset can undo exactly the amount
        // applied.
        speedChange += target.ChangeMoveSpeed(slowPercent);
        lastHurtTime = Time.time;

        // The speed-down effect is created only when no effect exists yet.
        if (fx == null){
        	fxName = GlobalConstant.KeyFXSpeedDown;
            ShowFX();
        }
    }

    void Reset()
    {
        if (!isDebuff)
            return;
        isDebuff = false;
        target.ChangeMoveSpeed(-speedChange);
        speedChange = 0;

        HideFX();
    }
}
