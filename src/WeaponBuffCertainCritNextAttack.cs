/*
 * Raises crit rate by 100 for a single attack, undoes the raise afterwards and removes itself.
 */
using UnityEngine;

public class WeaponBuffCertainCritNextAttack : WeaponBuff
{

    public override void OnAttack(AttackInfo info)
    {
        target.NetworkcritRate += 100;
    }

    public override void OnAttackAfter(AttackInfo info)
    {
        target.NetworkcritRate -= 100;
        target.RemoveBuff(this);
    }
}
