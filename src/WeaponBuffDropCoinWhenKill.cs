/*
 * Uses the same coin-drop effect as the on-hit buff, but with values 2 and 4, firing on kill.
 */
using UnityEngine;

public class WeaponBuffDropCoinWhenKill : WeaponBuff
{
    public override void OnDamageEntitySpawn(DamageObject dmg)
    {
        base.OnDamageEntitySpawn(dmg);
        dmg.AddEffect(new EffectDropCoinWhen(target.owner, 2, 4, Effect.Timing.OnKill));
    }
}
