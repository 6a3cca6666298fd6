/*
 * Attaches a coin-drop effect for the weapon's owner, with values 1 and 3, firing on hit.
 */
using UnityEngine;

public class WeaponBuffDropCoinWhenHit : WeaponBuff
{
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectDropCoinWhen(target.owner,1,3,Effect.Timing.OnHit));
    }
}
