/*
 * Adds value to the remaining bounce or repeat count of bullets, charge lasers and laser beams
 * when they are cast.
 */
using Mirror;
using UnityEngine;
using SimpleJSON;

public class EffectBulletRefraction : Effect
{
    private int value;

    public EffectBulletRefraction(int value)
    {
        this.value = value;
    }

    public override void OnCast(DamageObject dmg)
    {
        // The type checks are independent; a damage object of none of these types is left
        // unchanged.
        if(dmg is Bullet)
        {
            (dmg as Bullet).remainRefractionTimes += value;
        }
        if (dmg is ChargeLaserDamage)
        {
            (dmg as ChargeLaserDamage).remainTimes += value;
        }
        if(dmg is LaserBeam)
        {
            (dmg as LaserBeam).remainTimes += value;
        }
    }
}
