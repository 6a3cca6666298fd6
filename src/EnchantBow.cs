/*
 * Bow whose charged shots, at level 1 or more, fire with accuracyAdd lowered by 10 for that one
 * Fire call. Those shots also deal double damage, fly 1.2 times as fast, gain 2 force and
 * penetrate.
 */
using UnityEngine;

public class EnchantBow : RangedWeapon
{
    private int accumulatedLevel;

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        accumulatedLevel = info.accumulatedLevel;
        if(accumulatedLevel >= 1)
        {
            // This change is undone right after Fire, so accuracyAdd of 0 goes to -10 for the shot
            // and returns to 0.
            accuracyAdd += -10;
        }
        Fire(info);
        if (accumulatedLevel >= 1)
        {
            accuracyAdd -= -10;
        }
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);
        Bullet bullet = obj.GetComponent<Bullet>();
        if(accumulatedLevel >= 1)
        {
            bullet.damage = bullet.damage * 2;
            bullet.Networkspeed = bullet.speed * 1.2f;
            bullet.force += 2;
            bullet.isPenetration = true;
        }    
    }
}
