/*
 * Gun that switches between a spread shot and a single laser each time a reload finishes.
 * UpdateState applies the current mode's icons, accuracy, visible model and fire particle.
 * AttackInside scales damage by that mode's ratio before firing.
 */
using System;
using UnityEngine;

public class TwinGun : RangedWeapon
{

    [Header("散弹属性")]
    public GameObject damageEntity1;
    public GameObject show1;
    public int bulletsPerAttack = 2;
    public float offsetX = 0.5f;
    public float offsetY = 0.5f;
    public float accuracy1 = 30f;
    public float damageRatio1 = 0.12f;
    public Sprite weaponIcon1;
    public Sprite bulletIcon1;
    public GameObject fireParticlePrefab1;

    /// <summary>
    /// Starts in spread mode, and Awake applies it so the visuals match before the first reload.
    /// </summary>
    private bool isShotGun = true;
    private int factor = 1;
    private int amount;
    private int currentBullet;

    [Header("激光属性")]
    public GameObject damageEntity2;
    public GameObject show2;
    public Sprite weaponIcon2;
    public Sprite bulletIcon2;
    public GameObject fireParticlePrefab2;
    public float damageRatio2 = 1f;

    protected override void Awake()
    {
        base.Awake();

        UpdateState();
    }

    protected override void ReloadFinish(Action callback)
    {
        base.ReloadFinish(callback);
        isShotGun = !isShotGun;
        UpdateState();
    }

    private void UpdateState() {
        if (isShotGun)
        {
            ammoUIIcon = bulletIcon1;
            accuracy = accuracy1;
            show1.SetActive(true);
            show2.SetActive(false);
            GetComponent<SpriteRenderer>().sprite = weaponIcon1;
            fireParticlePrefab = fireParticlePrefab1;
        }
        else {
            ammoUIIcon = bulletIcon2;
            accuracy = 0;
            show1.SetActive(false);
            show2.SetActive(true);
            GetComponent<SpriteRenderer>().sprite = weaponIcon2;
            fireParticlePrefab = fireParticlePrefab2;
        }

        if (owner != null && owner is PlayerObject)
        {
            (owner as PlayerObject).UpdateCurrentWeapon();
        }
    }

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        float ddmg = damage;
        if (isShotGun)
        {
            // With the default ratio 0.12 and damage 50, each spread bullet deals 6; damage is
            // restored after firing, so only these entities get the scaled value.
            Networkdamage = damage * damageRatio1;
            damageEntity = damageEntity1;
            Fire(info);
        }
        else
        {
            Networkdamage = damage * damageRatio2;
            damageEntity = damageEntity2;
            // Laser mode skips the override and fires with RangedWeapon's own Fire.
            base.Fire(info);
        }
        Networkdamage = ddmg;
    }

    protected override void Fire(AttackInfo info)
    {
        RpcFireParticle(info);
        bulletRemains--;
        // currentBullet is the index of the bullet being spawned, and SetDamageDirection_ShotGun
        // reads it when InitDamage runs for that bullet.
        currentBullet = 0;
        for (int i = 0; i < bulletsPerAttack; i++)
        {
            SpawnDamageEntity(info, true);
            currentBullet++;
        }
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);

        if (isShotGun) {
            SetDamageDirection_ShotGun(obj, info.direction);
            DamageObject damageObject = obj.GetComponent<DamageObject>();
            Bullet bullet = damageObject as Bullet;
            // Each spread bullet's speed shifts by up to ±0.3 shotSpeed, and its range drops by up
            // to the weapon's range, so pellets scatter in depth.
            bullet.Networkspeed = bullet.speed + UnityEngine.Random.Range(-0.3f, 0.3f) * shotSpeed;
            (damageObject as Bullet).range += UnityEngine.Random.Range(-1f, 0f) * range;
        }
    }

    private void SetDamageDirection_ShotGun(GameObject entity, Vector2 direction)
    {
        factor = -factor;
        // factor alternates and f is ceil(index/2), so 4 bullets at Accuracy 30 turn 0, +15, -15
        // and +30 degrees; the vertical offset span widens with f in the same way.
        int f = Mathf.CeilToInt(currentBullet / 2f);
        Vector3 pos = firePosition + new Vector3(UnityEngine.Random.Range(0, offsetX), UnityEngine.Random.Range(-offsetY*f, offsetY*f), 0);
        entity.transform.position = this.transform.TransformPoint(pos);
        float d = Accuracy * 2/bulletsPerAttack * factor*f;
        entity.transform.rotation = Quaternion.Euler(0, 0, d) * Quaternion.FromToRotation(Vector3.right, direction);
    }
}
