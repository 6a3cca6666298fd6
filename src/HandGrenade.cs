/*
 * Throwing weapon whose throw speed grows with the time since AttackStart or Reset, capped once
 * MaxAccumulatedTime is reached. Charged throws at level 1 or more use damageEntity2 with a crit
 * rate of 99999.
 */
using UnityEngine;

public class HandGrenade : RangedWeapon
{
    protected float attackStartTime;

    private int accumulatedLevel;

    private float initalShotSpeed;

    public GameObject damageEntity1;

    public GameObject damageEntity2;

    protected override void Awake()
    {
        base.Awake();
        // The starting speed is saved once because shotSpeed is overwritten on every throw.
        initalShotSpeed = shotSpeed;
    }

    public override void Reset()
    {
        base.Reset();
        attackStartTime = Time.time;
    }

    public override void AttackStart()
    {
        base.AttackStart();
        attackStartTime = Time.time;
    }

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        float accumulatedTime = Time.time - attackStartTime;
        // With initalShotSpeed 10 and MaxAccumulatedTime 2, holding for 1 s gives 1 + 0.5 × 10 =
        // 6; holding for 3 s or longer gives 11.
        shotSpeed = 1 + Mathf.Min(1, accumulatedTime / MaxAccumulatedTime) * initalShotSpeed;
        accumulatedLevel = info.accumulatedLevel;
        if (accumulatedLevel < 1)
        {
            damageEntity = damageEntity1;
        }
        else
        {
            damageEntity = damageEntity2;
        }
        Fire(info);
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);
        if(accumulatedLevel >= 1)
        {
            obj.GetComponent<DamageObject>().critRate = 99999;
        }
    }
}
