using System;
using System.Collections;
using Mirror;
using UnityEngine;
using Random = UnityEngine.Random;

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
    /// The rotation a set of bullets fires along: the direction, else the emitter's own rotation.
    /// It is taken once, so later volleys follow the same path even if the emitter turns.
    /// </summary>
    protected Quaternion BaseRotation(Vector2? direction)
    {
        return direction == null ? transform.rotation : Quaternion.FromToRotation(Vector2.right, direction.Value);
    }

    /// <summary>
    /// One bullet along rot turned by up to accuracy degrees, starting offset units out.
    /// </summary>
    protected void EmitAlong(Quaternion rot)
    {
        rot = rot * Quaternion.Euler(0f, 0f, Random.Range(-accuracy, accuracy));
        InitSetBullet(transform.position + rot * Vector3.right * offset, rot);
    }

    /// <summary>
    /// count bullets spread evenly over width degrees centred on baseRot (BulletSetSector.SectorAngle).
    /// </summary>
    protected void EmitFan(Quaternion baseRot, int count, float width)
    {
        for (int i = 0; i < count; i++)
        {
            EmitAlong(baseRot * Quaternion.Euler(0f, 0f, BulletSetSector.SectorAngle(i, count, width)));
        }
    }

    /// <summary>
    /// Fires count volleys interval seconds apart, the first at once; all at once when interval is
    /// not positive. With 3 volleys and 0.1 the last leaves at 0.2 s.
    /// </summary>
    protected void EmitVolleys(int count, float interval, Action volley)
    {
        if (interval <= 0)
        {
            for (int i = 0; i < count; i++)
            {
                volley();
            }
            return;
        }
        StartCoroutine(EmitVolleysOverTime(count, interval, volley));
    }

    private IEnumerator EmitVolleysOverTime(int count, float interval, Action volley)
    {
        for (int i = 0; i < count; i++)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(interval);
            }
            volley();
        }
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
