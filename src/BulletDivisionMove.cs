/*
 * A bullet that spawns two copies when it ends beyond its range. The copies sit 2 units to either
 * side along its up axis, share its stats and heading, and carry one fewer split. A bullet that
 * ends early, by a hit, produces no copies.
 */
using Mirror;
using UnityEngine;

public class BulletDivisionMove : Bullet
{
    public GameObject divisionBullet;
    public int divideCount;
    private int remainCount;

    public override void Setup(float speed, float range, bool isPenetration = false)
    {
        base.Setup(speed, range, isPenetration);
        remainCount = divideCount;
    }

    public override void EndDamage()
    {
        if (distance > range)
        {
            // With divideCount 2, the first end hands 1 to its two copies. Their four children get
            // 0 and do not split, giving 6 extra bullets in total.
            if (remainCount-- > 0)
            {
                for (int i = 0; i < 2; i++)
                {
                    var bullet = PoolManager.SharedInstance.GetEntity(divisionBullet).GetComponent<BulletDivisionMove>();
                    bullet.Init(ID, Faction, damage, force, critRate, critMultiple, effectList);
                    bullet.Setup(speed, range, isPenetration);
                    // This is set after Setup, because Setup resets remainCount to divideCount.
                    bullet.remainCount = remainCount;
                    bullet.transform.rotation = transform.rotation;
                    bullet.transform.position = transform.position + (i % 2 == 0 ? 1 : -1) * transform.up * 2f;
                    NetworkServer.Spawn(bullet.gameObject);
                }
            }
        }

        base.EndDamage();
    }
}
