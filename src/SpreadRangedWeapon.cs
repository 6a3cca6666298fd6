/*
 * Fires a fan of bullets on each attack. Fire spends one ammo and spawns bulletsPerAttack
 * entities. SetDamageDirection offsets and angles each one by its index, and InitDamage changes
 * its range by a random share.
 */
using System;
using UnityEngine;

public class SpreadRangedWeapon : RangedWeapon
{
    [Header("特殊属性")]
    public int bulletsPerAttack = 2;
    public float offset = 0.5f;
    public float rangeRange;

    private int factor = 1;
    private int amount;
    private int currentBullet;

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        Fire(info);
    }

    protected override void Fire(AttackInfo info)
    {
        RpcFireParticle(info);
        bulletRemains--;
        currentBullet = 0;
        // currentBullet holds the index of the bullet being spawned, so SetDamageDirection can
        // place that bullet.
        for (int i = 0; i < bulletsPerAttack; i++)
        {
            SpawnDamageEntity(info, true);
            currentBullet++;
        }
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);
        (obj.GetComponent<DamageObject>() as Bullet).range += UnityEngine.Random.Range(rangeRange, 0f) * range;
    }

    protected override void SetDamageDirection(GameObject entity, Vector2 direction) {
        // factor flips sign on every call and f is ceil(index/2), so with 2 bullets and Accuracy
        // 10, bullet 0 flies straight and bullet 1 turns 10 degrees; factor keeps its value
        // between attacks.
        factor = -factor;
        int f = Mathf.CeilToInt(currentBullet / 2f);
        Vector3 pos = firePosition + new Vector3(UnityEngine.Random.Range(0, offset), UnityEngine.Random.Range(-0.1f * f, 0.1f * f), 0);
        entity.transform.position = this.transform.TransformPoint(pos);
        float d = Accuracy * 2f / bulletsPerAttack * factor * f;
        entity.transform.rotation = Quaternion.Euler(0, 0, d) * Quaternion.FromToRotation(Vector3.right, direction);
    }
}
