/*
 * Automatic gun that spends the player owner's coins as ammo. With coins it fires coin bullets; at
 * zero it uses the second entity and particle and slows to a 0.5 interval.
 */
using System;
using UnityEngine;

public class Wallet : AutomaticRangedWeapon
{
    public GameObject damageEntity1;
    public GameObject damageEntity2;
    public GameObject fireParticlePrefab1;
    public GameObject fireParticlePrefab2;

    public override float AttackInterval {
        get {
            if (owner != null && (owner as PlayerObject).Coin <= 0) return 0.5f;
            else return base.AttackInterval;
        }
    }

    protected override void AttackInside(AttackInfo info)
    {
        if ((owner as PlayerObject).Coin > 0)
        {
            damageEntity = damageEntity1;
            fireParticlePrefab = fireParticlePrefab1;
        }
        else {
            damageEntity = damageEntity2;
            fireParticlePrefab = fireParticlePrefab2;
        }

        base.AttackInside(info);
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);
        if ((owner as PlayerObject).Coin > 0)
        {
            BulletCoin bullet = obj.GetComponent<BulletCoin>();
            float p = (owner as PlayerObject).Coin / 500f;
            // The gold chance is Coin/500 and needs more than 10 coins: at 250 coins about half
            // the shots are gold and cost 10 coins, and the rest cost 1.
            bool isGold = UnityEngine.Random.Range(0f, 1f) < p && (owner as PlayerObject).Coin > 10;
            (owner as PlayerObject).Coin -= isGold? 10:1;
            bullet.SetStyle(isGold);
        }
    }
}
