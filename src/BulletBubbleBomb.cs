/*
 * A non-damaging bomb that bursts when struck by an active melee hit. The hit must have positive
 * damage, come from a non-monster faction and not be a trap, and the bomb must have existed for
 * over 0.1 seconds.
 */
using UnityEngine;

public class BulletBubbleBomb : BulletBombTimeOut
{
    protected override void Awake()
    {
        base.Awake();

        category = DamageCategory.Unknown;
        CanDamage = false;
    }

    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        base.OnTriggerEnter2DInside(other);

        var receiveDamage = other.GetComponent<DamageObject>();
        if (null != receiveDamage && receiveDamage.category == DamageCategory.Melee && receiveDamage.CanDamage 
            && receiveDamage.damage > 0 && receiveDamage.Faction != Faction.Monster && timer > 0.1f 
            && !(receiveDamage is TrapDamage))
        {
            // Adding a full duration pushes the timer past the limit, so the next server update
            // explodes the bomb.
            timer += duration;

            if (receiveDamage.category == DamageCategory.Range)
            {
                receiveDamage.EndDamage();
            }
        }
    }
}
