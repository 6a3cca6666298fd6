using Mirror;
using UnityEngine;

/// <summary>
/// 子弹发射器
/// </summary>
public class BulletEmitter : DamageEmitter
{
    public float speed;
    public float range;
    public float force;
    public float offset;
    public bool isPenetration;
    /// <summary>
    /// 子弹精度(角度，扇形)
    /// </summary>
    public float accuracy;
    //表示是否属于是分裂子弹
    private bool isDivisionMode = false;
    //剩余可生成子弹次数
    private int remainTimes;

    /// <summary>
    /// Server-side: takes a pooled bullet, places it, spawns it on the network, then applies damage
    /// stats, movement setup, division count and weapon buffs in that order.
    /// </summary>
    protected virtual GameObject InitSetBullet(Vector2 pos, Quaternion rot)
    {
        GameObject bullet = PoolManager.SharedInstance.GetEntity(damageEntity, 1, false);
        bullet.transform.position = pos;
        bullet.transform.rotation = rot;
        NetworkServer.Spawn(bullet);
        
        DamageObject damageObject = bullet.GetComponent<DamageObject>();
        damageObject.Init(ID, Faction, damage, force, critRate, critMultiple, effectList);

        Bullet bulletComponent = damageObject as Bullet;
        if (bulletComponent != null)
        {
            bulletComponent.Setup(speed, range, isPenetration);
        }

        // Only bullets emitted after SetDivisionMode carry a remaining count, and only
        // BulletDivision receives it.
        if(isDivisionMode && damageObject is BulletDivision)
        {
            BulletDivision bulletDivision = damageObject as BulletDivision;
            bulletDivision.SetRemainTime(remainTimes);
        }

        // Buffs run last so they see a fully initialised damage object.
        foreach (var weaponBuff in buffList)
        {
            weaponBuff.OnDamageEntitySpawn(damageObject);
        }
        return bullet;
    }

    /// <summary>
    /// With no direction the emitter's own rotation is used and the bullet starts at the emitter;
    /// otherwise it starts offset units along the direction.
    /// </summary>
    public override void Emit(Vector2? direction = null)
    {

        base.Emit(direction);

        Vector2 pos;
        Quaternion rot;

        if (direction == null)
        {
            // Spread is uniform within plus or minus accuracy degrees, so accuracy 5 gives a 10
            // degree cone.
            rot = transform.rotation * Quaternion.Euler(0f, 0f, Random.Range(-accuracy, accuracy));
            pos = transform.position;
        }
        else
        {
            rot = Quaternion.FromToRotation(Vector2.right, direction.Value) * Quaternion.Euler(0f, 0f, Random.Range(-accuracy, accuracy));
            Vector3 dis = direction.Value.normalized * offset;
            pos = transform.position + dis;
        }

        InitSetBullet(pos, rot);

    }

    /// <summary>
    /// Once set, division mode stays on for every later emit from this emitter.
    /// </summary>
    public void SetDivisionMode(int times)
    {
        isDivisionMode = true;
        remainTimes = times;
    }

}
