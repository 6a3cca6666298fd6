using Mirror;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 远程武器
/// Base of every gun, bow and thrower. It holds the magazine, the spread and the bullet speed.
/// An attack by itself only restarts the attack timer; subclasses call Fire to shoot. Fire spends
/// one bullet and spawns the damage entity at the muzzle, turned to the aim plus a random spread
/// of up to Accuracy degrees either side. An empty magazine makes NeedReload true, so the holder
/// reloads. Energy weapons never reload: they refill while not firing, and once emptied they stay
/// cooling down until the magazine is full again.
/// </summary>
public class RangedWeapon : Weapon
{
    /// <summary>
    /// Weapon actions that can have a sound in WeaponSound.
    /// </summary>
    public enum ActionCategory
    {
        Fire,                                           //开火
        Reload,                                         //开始装填
        ReloadFinish,                                   //装填完成
        Empty,                                          //空弹匣扣扳机
    }

    [Header("远程武器属性")]
    public float shotSpeed = 10;                        //子弹速度
    /// <summary>
    /// Spread in degrees to either side of the aim line.
    /// </summary>
    public float accuracy;                              //射击精度（角度）
    /// <summary>
    /// Added to accuracy by buffs; a negative value narrows the spread.
    /// </summary>
    [HideInInspector]
    public float accuracyAdd;                           //射击精度加成
    public int magazineCapacity = 10;                   //弹匣容量
    [HideInInspector]
    public float MagazineCapacityMultiply = 1;          //弹匣容量倍率
    [HideInInspector]
    public int bulletRemains;                           //剩余子弹
    public bool isPenetration;                          //子弹是否穿透
    /// <summary>
    /// Energy ammo refills by itself instead of being reloaded.
    /// </summary>
    public bool isEnergyAmmo;                           //是否能量弹药
    /// <summary>
    /// Muzzle position in the weapon's local space.
    /// </summary>
    public Vector3 firePosition;                        //枪口位置（本地坐标）
    public GameObject fireParticlePrefab;               //开火特效
    public Sprite ammoUIIcon;                           //弹药图标

    protected bool isReloading;                         //是否正在装填
    private Coroutine reloadCoroutine;
    private bool isCoolDown;                            //能量武器过热冷却中
    private float energyRecover;                        //能量恢复累计（不足一发的部分）
    private WeaponSound weaponSound;

    /// <summary>
    /// The spread actually used, never below 0. Accuracy 10 with accuracyAdd -4 gives 6; an add of
    /// -1000 gives 0, a straight shot.
    /// </summary>
    public float Accuracy
    {
        get { return Mathf.Max(0, accuracy + accuracyAdd); }
    }

    /// <summary>
    /// Capacity after buffs, rounded and at least 1. Capacity 10 with a multiply of 1.3 gives 13.
    /// </summary>
    public int MagazineCapacity
    {
        get { return Mathf.Max(1, Mathf.RoundToInt(magazineCapacity * MagazineCapacityMultiply)); }
    }

    /// <summary>
    /// True while an emptied energy weapon refills; it cannot fire until the magazine is full.
    /// </summary>
    public bool IsCoolDown
    {
        get { return isEnergyAmmo && isCoolDown; }
    }

    /// <summary>
    /// The muzzle in world space, so it follows the weapon's turn and the holder's facing.
    /// </summary>
    public override Vector3 FirePosition
    {
        get { return transform.TransformPoint(firePosition); }
    }

    protected override void Awake()
    {
        base.Awake();
        weaponSound = GetComponent<WeaponSound>();
        // A new weapon starts with a full magazine; buffs cast in base.Awake are counted.
        bulletRemains = MagazineCapacity;
    }

    public override void Update()
    {
        base.Update();

        if (isEnergyAmmo)
        {
            UpdateEnergy();
        }
        else if (bulletRemains > MagazineCapacity && !isReloading)
        {
            // A capacity buff taken away leaves no more bullets than the smaller magazine holds.
            bulletRemains = MagazineCapacity;
        }
    }

    /// <summary>
    /// Energy refills at a full magazine per ReloadTime, but only while the weapon is not firing
    /// (one attack interval after the last shot) or is cooling down.
    /// </summary>
    private void UpdateEnergy()
    {
        int capacity = MagazineCapacity;
        if (bulletRemains <= 0)
        {
            isCoolDown = true;
        }

        if (bulletRemains >= capacity)
        {
            bulletRemains = capacity;
            energyRecover = 0;
            isCoolDown = false;
            return;
        }

        if (!isCoolDown && attackTimer < AttackInterval)
        {
            return;
        }

        if (ReloadTime <= 0)
        {
            bulletRemains = capacity;
        }
        else
        {
            energyRecover += capacity / ReloadTime * Time.deltaTime;
            int whole = Mathf.FloorToInt(energyRecover);
            if (whole > 0)
            {
                energyRecover -= whole;
                bulletRemains = Mathf.Min(capacity, bulletRemains + whole);
            }
        }

        if (bulletRemains >= capacity)
        {
            energyRecover = 0;
            isCoolDown = false;
        }
    }

    /// <summary>
    /// Ready when the attack interval has passed, a bullet is left, and the weapon is neither
    /// reloading nor cooling down.
    /// </summary>
    public override bool CanAttack()
    {
        return attackTimer >= AttackInterval && bulletRemains > 0 && !isReloading && !IsCoolDown;
    }

    public override void AttackStart()
    {
        base.AttackStart();
        // Pulling the trigger on an empty magazine only clicks.
        if (bulletRemains <= 0)
        {
            RpcPlaySound(ActionCategory.Empty);
        }
    }

    /// <summary>
    /// 开火
    /// One shot: muzzle effect, one bullet spent, one damage entity spawned.
    /// </summary>
    protected virtual void Fire(AttackInfo info)
    {
        RpcFireParticle(info);
        bulletRemains--;
        SpawnDamageEntity(info);
    }

    /// <summary>
    /// Plays the muzzle effect at the muzzle, turned to the aim, and the fire sound.
    /// </summary>
    [ClientRpc]
    protected void RpcFireParticle(AttackInfo info)
    {
        if (fireParticlePrefab != null)
        {
            GameObject fx = PoolManager.SharedInstance.GetEntity(fireParticlePrefab);
            fx.transform.position = FirePosition;
            fx.transform.rotation = Quaternion.FromToRotation(Vector3.right, info.direction);
        }
        PlaySound(ActionCategory.Fire);
    }

    /// <summary>
    /// Places the entity before it is initialised, so it starts from the muzzle facing the aim.
    /// </summary>
    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        SetDamageDirection(obj, info.direction);
        base.InitDamage(obj, info);
    }

    /// <summary>
    /// Puts the entity at the muzzle, turned to direction plus a random angle within plus or minus
    /// Accuracy degrees.
    /// </summary>
    protected virtual void SetDamageDirection(GameObject entity, Vector2 direction)
    {
        entity.transform.position = FirePosition;
        float spread = UnityEngine.Random.Range(-Accuracy, Accuracy);
        entity.transform.rotation = Quaternion.Euler(0, 0, spread) * Quaternion.FromToRotation(Vector3.right, direction);
    }

    #region 装填
    /// <summary>
    /// A magazine can be topped up whenever it is not full, except on energy weapons.
    /// </summary>
    public override bool CanReload()
    {
        return !isEnergyAmmo && !isReloading && bulletRemains < MagazineCapacity;
    }

    /// <summary>
    /// An empty magazine needs a reload.
    /// </summary>
    public override bool NeedReload()
    {
        return !isEnergyAmmo && !isReloading && bulletRemains <= 0;
    }

    /// <summary>
    /// Starts a reload that refills the magazine after ReloadTime and then calls callback. Returns
    /// false when no reload is possible.
    /// </summary>
    public override bool Reload(Action callback = null)
    {
        if (!CanReload())
        {
            return false;
        }
        isReloading = true;
        RpcPlaySound(ActionCategory.Reload);
        reloadCoroutine = StartCoroutine(ReloadCoroutine(callback));
        return true;
    }

    private IEnumerator ReloadCoroutine(Action callback)
    {
        // The finish always comes at least one frame later, after the caller has recorded the
        // reload as started.
        yield return new WaitForSeconds(ReloadTime);
        reloadCoroutine = null;
        ReloadFinish(callback);
    }

    /// <summary>
    /// 装填完成
    /// Fills the magazine and tells the caller of Reload.
    /// </summary>
    protected virtual void ReloadFinish(Action callback)
    {
        isReloading = false;
        bulletRemains = MagazineCapacity;
        RpcPlaySound(ActionCategory.ReloadFinish);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Cancels an unfinished reload; the magazine keeps what it had.
    /// </summary>
    public override void StopReload()
    {
        base.StopReload();
        if (reloadCoroutine != null)
        {
            StopCoroutine(reloadCoroutine);
            reloadCoroutine = null;
        }
        isReloading = false;
    }
    #endregion

    /// <summary>
    /// A weapon put away or dropped loses its unfinished reload.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        StopReload();
    }

    [ClientRpc]
    private void RpcPlaySound(ActionCategory category)
    {
        PlaySound(category);
    }

    private void PlaySound(ActionCategory category)
    {
        if (weaponSound != null)
        {
            weaponSound.PlayWeaponSound(category);
        }
    }
}
