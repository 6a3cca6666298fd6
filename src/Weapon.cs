/*
 * Networked weapon component built on Mirror, holding stats, star rating, buffs and its show/hide
 * and held/dropped state. State-changing calls such as Take, Setup, Reset, Show and Hide run their
 * local body directly and also send a ClientRpc. Each of those RPC bodies returns early when
 * NetworkServer.active, so a host does not apply the change twice. Buffs in buffList are removed
 * and re-cast around every star change, run before and after each Attack, tick in Update, and can
 * adjust each spawned damage entity. Awake builds animation names and initial buffs, then ends in
 * the dropped state; Start seeds the attack timer.
 */
using Mirror;
using SimpleJSON;
using NorbeVex;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器
/// </summary>
public class Weapon : ItemObject
{
    public int maxAccumulatedLevel = 1;                 //蓄力等级上限
    /// <summary>
    /// Used by Damage: each read scales by a random factor in [1-ratio, 1+ratio], so 0.1 with
    /// damage 50 and damageMultiple 1 gives 45 to 55.
    /// </summary>
    public float damageFloatRatio = 0.1f;               //造成伤害浮动比例

    [HideInInspector]
    public float damageMultiple = 1;                    //伤害倍率
    [HideInInspector]
    public float critDamageMultiple = 2;                //爆伤倍率
    [HideInInspector]
    [SyncVar]
    public float attackRateMultiple = 1;                //攻击速度倍率
    public float NetworkattackRateMultiple { get { return attackRateMultiple; } set { attackRateMultiple = value; } }
    [HideInInspector]
    public float reloadRateMultiple = 1;                //装填速度倍率

    [Header("武器基本属性")]
    public Type type;                                   //武器类型
    /// <summary>
    /// Must be assigned before Setup or damage spawning, since SetupFunction passes it to every
    /// WeaponPartFollowSlotZ and InitDamage reads owner.Faction.
    /// </summary>
    [HideInInspector]
    public HumanoidObject owner;                        //父物体（组件关系和场景father不一样，因为会有临时的参考弹夹）
    public HoldMode holdMode;                           //持握模式
    public AttackTime attackTime;                       //开始攻击时机
    public float maxAccumulatedTime;                    //蓄力时长
    public GameObject damageEntity;                     //产生的伤害实体
    /// <summary>
    /// Shifted by UpdateStarDamage on each star change rather than reloaded, so changes made to it
    /// by buffs survive a star change.
    /// </summary>
    [SyncVar]
    public float damage;                                //武器伤害
    public float Networkdamage { get { return damage; } set { damage = value; } }
    public DamageAttribute damageAttribute;             //武器属性
    [SyncVar]
    public float critRate;                              //暴击率
    public float NetworkcritRate { get { return critRate; } set { critRate = value; } }
    [SyncVar]
    public float attackInterval;                        //攻击间隔
    public float reloadTime;                            //装填时间
    [SyncVar]
    public float range;                                 //攻击距离
    public float Networkrange { get { return range; } set { range = value; } }
    public float rangeOffset;                           //攻击距离偏移量（可强化）
    public float recoil;                                //后坐力
    public float force;                                 //攻击击退力
    public GameObject weaponBodyParticle;               //武器级特效

    private Animator animator = null;                   //武器动画

    private string idleAnimation;                       //空闲动画名
    private string attackAnimation;                     //攻击动画名
    private string reloadAnimation;                     //换弹动画名

    /// <summary>
    /// Grows by Time.deltaTime in Update and returns to 0 in AttackInside; Start seeds it with
    /// AttackInterval, so it begins as if a full interval had already passed.
    /// </summary>
    protected float attackTimer = 0;                    //攻击计时器

    [HideInInspector]
    [SyncVar]
    public int initalStarRate = 1;                      //初始星级
    [HideInInspector]
    [SyncVar]
    public int addStarRate = 0;                         //增加的星级

    private SpriteRenderer render = null;               //图像渲染器
    /// <summary>
    /// Read in Awake before Drop forces alpha to 1, so Take can restore the sprite's authored
    /// transparency.
    /// </summary>
    private float initalAlpha;                          //图像渲染器原始alpha
    /// <summary>
    /// All four events are set to null in Take, so any listener must subscribe again after each
    /// pickup.
    /// </summary>
    public event System.Action OnSetup = null;          //当武器被装备时回调
    public event System.Action OnReset = null;          //当武器被移除时回调
    public event System.Action OnShow = null;           //当武器被显示时回调
    public event System.Action OnHide = null;           //当武器被藏起时回调

    //获取最大蓄力时间
    public float MaxAccumulatedTime
    {
        // Scaled by attack speed: maxAccumulatedTime 2 with attackRateMultiple 1.25 gives 1.6
        // seconds.
        get { return maxAccumulatedTime / attackRateMultiple; }
    }
    //获取实时伤害值
    public float Damage
    {
        // Each read draws a new random factor, so two reads within the same frame can differ; read
        // it once per hit.
        get { return damage * damageMultiple * (1 + UnityEngine.Random.Range(-damageFloatRatio, damageFloatRatio)); }
    }
    //获取实际攻击间隔时间
    public virtual float AttackInterval
    {
        // Higher multiplier means shorter interval: 0.5 with attackRateMultiple 2 gives 0.25
        // seconds.
        get { return attackInterval / attackRateMultiple; }
    }
    //获取实际装填时间
    public virtual float ReloadTime
    {
        get { return reloadTime / reloadRateMultiple; }
    }
    //是否在装备状态
    public bool IsSetup { get; protected set; }
    //是否被拾起
    public bool IsTake { get; protected set; }
    //获取开火点(枪口)
    public virtual Vector3 FirePosition
    {
        get { return transform.position; }
    }
    //获取动画名
    public virtual string IdleAnimation
    {
        get
        {
            return idleAnimation;
        }
    }
    public virtual string AttackAnimation
    {
        get
        {
            return attackAnimation;
        }
    }
    public string ReloadAnimation
    {
        get
        {
            return reloadAnimation;
        }
    }
    //获取/设置初始星级，会对星级有影响的buff起作用，星级改变影响最后伤害
    public int InitalStarRate
    {
        get
        {
            return initalStarRate;
        }
        // Every buff is removed before the change and re-cast after it, so effects that depend on
        // star rate are worked out again from the new value; OnCast's return value is not checked
        // here, so no buff leaves the list.
        set
        {
            //属性变化前

            int originStarRate = StarRate;
            foreach (var item in buffList)
            {
                item.OnRemove();
            }

            //属性变化

            initalStarRate = value;

            //属性变化后

            foreach (var item in buffList)
            {
                item.OnCast(this);
            }
            int targetStarRate = StarRate;
            UpdateStarDamage(originStarRate, targetStarRate);
        }
    }
    //获取/设置星级（初始星级+额外增加的星级）
    public int StarRate
    {
        get
        {
            return initalStarRate + addStarRate;
        }
        // Stores only the difference from the initial rating: with initalStarRate 2, setting 5
        // makes addStarRate 3.
        set
        {
            //属性变化前

            int originStarRate = StarRate;
            foreach (var item in buffList)
            {
                item.OnRemove();
            }

            //属性变化

            addStarRate = value - initalStarRate;

            //属性变化后

            foreach (var item in buffList)
            {
                item.OnCast(this);
            }
            int targetStarRate = StarRate;
            UpdateStarDamage(originStarRate, targetStarRate);
        }
    }
    //通过改变后的星级，同步基础伤害值改变
    private void UpdateStarDamage(int origin, int target)
    {
        DataManager manager = GameManager.GetManager<DataManager>();
        float originDamage = manager.GetWeaponDamageByKey(keyName, origin);
        float targetDamage = manager.GetWeaponDamageByKey(keyName, target);

        damage = (damage + (targetDamage - originDamage));
    }

    /// <summary>
    /// Names default to type_holdMode_suffix, for example "melee_&lt;holdMode&gt;_attack"; any
    /// non-null name on a WeaponCustomAnimation component replaces the matching default.
    /// </summary>
    protected virtual void Awake()
    {
        //获取自定义动画名
        idleAnimation = type.ToString() + "_" + holdMode.ToString() + "_idle";
        attackAnimation = type.ToString() + "_" + holdMode.ToString() + "_attack";
        reloadAnimation = type.ToString() + "_" + holdMode.ToString() + "_reload";
        WeaponCustomAnimation customAnimation = GetComponent<WeaponCustomAnimation>();
        if (customAnimation != null)
        {
            if (customAnimation.IdleAnimation != null)
            {
                idleAnimation = customAnimation.IdleAnimation;
            }
            if (customAnimation.AttackAnimation != null)
            {
                attackAnimation = customAnimation.AttackAnimation;
            }
            if (customAnimation.ReloadAnimation != null)
            {
                reloadAnimation = customAnimation.ReloadAnimation;
            }
        }
        //生成带有buff的枪
        string[] vecs = buff.Split('/');
        foreach (var item in vecs)
        {
            WeaponBuff buff = BuffCreater.GetBuff<WeaponBuff>(item);
            if (buff != null)
            {
                AddBuff(buff);
            }
        }
        if (weaponBodyParticle != null)
        {
            weaponBodyParticle.SetActive(false);
        }
        animator = GetComponent<Animator>();
        render = GetComponent<SpriteRenderer>();
        // render must be fetched and its alpha stored before Drop, because DropFunction writes
        // render.color.
        initalAlpha = render.color.a;

        // The weapon therefore starts out dropped: IsTake false, opaque and with its renderer
        // enabled.
        Drop();
    }
    protected virtual void Start()
    {
        attackTimer = AttackInterval;
    }
    #region 装备、丢弃武器
    //拾起武器
    public virtual void Take()
    {
        IsTake = true;
        RpcTake();
        TakeFunction();

        //清空装备武器回调
        OnSetup = null;
        OnReset = null;
        OnShow = null;
        OnHide = null;
    }
    [ClientRpc]
    private void RpcTake()
    {
        // A host has already run TakeFunction locally in Take; this return keeps it from running
        // again, while pure clients apply it here.
        if (NetworkServer.active)
        {
            return;
        }
        TakeFunction();
    }
    private void TakeFunction()
    {
        Color color = render.color;
        color.a = initalAlpha;
        render.color = color;
    }
    //丢弃武器
    public virtual void Drop()
    {
        IsTake = false;
        if (isServer)
        {
            RpcDrop();
        }

        DropFunction();
    }
    [ClientRpc]
    private void RpcDrop()
    {
        if (NetworkServer.active)
        {
            return;
        }
        DropFunction();
    }
    private void DropFunction()
    {
        Color color = render.color;
        color.a = 1;
        render.color = color;
        render.enabled = true;
    }
    //装备武器
    public virtual void Setup()
    {
        IsSetup = true;
        // The current isHide state is passed along, so a weapon hidden before being equipped stays
        // hidden on every peer.
        RpcSetup(isHide);
        SetupFunction(isHide);
        if (OnSetup != null)
            OnSetup();
    }
    [ClientRpc]
    private void RpcSetup(bool isHide)
    {
        if (NetworkServer.active)
        {
            return;
        }
        SetupFunction(isHide);
    }
    private void SetupFunction(bool isHide)
    {
        // The true argument includes inactive children, so parts disabled at this moment are bound
        // to the owner as well.
        WeaponPartFollowSlotZ[] followers = GetComponentsInChildren<WeaponPartFollowSlotZ>(true);
        foreach (var item in followers)
        {
            item.Setup(owner);
        }

        if (!isHide)
        {
            ShowInside();
        }
    }
    //弃置武器
    public virtual void Reset()
    {
        // OnReset runs only where Reset is called; clients receive just ResetFunction.
        IsSetup = false;
        if (NetworkServer.active)
        {
            RpcReset(IsTake);
        }
        ResetFunction(IsTake);
        if (OnReset != null)
            OnReset();
    }
    [ClientRpc]
    private void RpcReset(bool isTake)
    {
        if (NetworkServer.active)
        {
            return;
        }
        ResetFunction(isTake);
    }
    private void ResetFunction(bool isTake)
    {
        WeaponPartFollowSlotZ[] followers = GetComponentsInChildren<WeaponPartFollowSlotZ>(true);
        foreach (var item in followers)
        {
            item.Reset();
        }
        // Only a taken weapon is hidden on reset; one lying on the ground stays visible.
        if (isTake)
        {
            HideInside();
        }
    }
    #endregion
    #region 展示、隐藏武器
    //无条件显示函数
    public void Show(string key)
    {
        // Drawn only when isHide, after this key's SetFalse, compares equal to false and the
        // weapon is set up; otherwise nothing visible changes.
        isHide.SetFalse(key);
        if (isHide == false && IsSetup == true)
        {
            ShowInside();
            RpcShow();
        }
    }
    [ClientRpc]
    private void RpcShow()
    {
        if (NetworkServer.active)
        {
            return;
        }
        ShowInside();
    }
    //无条件隐藏函数
    public void Hide(string key)
    {
        // Unlike Show, this does not check IsSetup, so a weapon that is not equipped can be
        // hidden.
        isHide.SetTrue(key);
        if (isHide == true)
        {
            HideInside();
            RpcHide();
        }
    }
    [ClientRpc]
    private void RpcHide()
    {
        if (NetworkServer.active)
        {
            return;
        }
        HideInside();
    }
    //无条件显示函数本体
    private void ShowInside()
    {
        // OnShow also fires when this runs from RpcShow or RpcSetup, so client-side listeners get
        // it too.
        render.enabled = true;
        if (animator != null)
        {
            animator.enabled = true;
        }
        if (weaponBodyParticle != null)
        {
            weaponBodyParticle.SetActive(true);
        }
        if (OnShow != null)
            OnShow();
    }
    //无条件隐藏函数本体
    private void HideInside()
    {
        render.enabled = false;
        if (animator != null)
        {
            animator.enabled = false;
        }
        if (weaponBodyParticle != null)
        {
            weaponBodyParticle.SetActive(false);
        }
        if (OnHide != null)
            OnHide();
    }

    #endregion

    /// <summary>
    /// The animator runs at attackRateMultiple only while layer 0 is in a state named "Attack": 1.5
    /// plays the attack 1.5 times as fast, and every other state plays at normal speed.
    /// </summary>
    public virtual void Update()
    {
        attackTimer += Time.deltaTime;
        foreach (var item in buffList)
        {
            item.OnUpdate();
        }
        if (animator != null)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
            {
                animator.speed = attackRateMultiple;
            }
            else
            {
                animator.speed = 1;
            }
        }
    }
    //更新枪口方向
    public virtual void UpdateAimDirection(Vector3 dir)
    {
    }
    //是否可以攻击
    public virtual bool CanAttack()
    {
        // The base weapon never allows an attack; subclasses supply the real check.
        return false;
    }
    //开始攻击
    public virtual void AttackStart()
    {
    }
    //攻击
    public void Attack(AttackInfo info)
    {
        //调用buff攻击前方法
        foreach (var item in buffList)
        {
            item.OnAttack(info);
        }

        //武器本体攻击逻辑
        AttackInside(info);

        //调用buff攻击后方法
        foreach (var item in buffList.ToArray())
        {
            item.OnAttackAfter(info);
        }
    }
    //本体攻击部分
    protected virtual void AttackInside(AttackInfo info)
    {
        // Restarts the interval count; animation is triggered only through the RPC.
        attackTimer = 0;
        RpcAttack();
    }
    [ClientRpc]
    private void RpcAttack()
    {
        // There is no NetworkServer.active guard here, so a host also sets the trigger, and
        // AttackInside does not set it a second time.
        if (animator != null)
        {
            animator.SetTrigger("Attack");
        }
    }
    //结束攻击
    public virtual void AttackEnd()
    {
    }
    //是否可以装填
    public virtual bool CanReload()
    {
        return false;
    }
    //是否需要装填
    public virtual bool NeedReload()
    {
        return false;
    }
    //装填
    public virtual bool Reload(Action callback = null)
    {
        return false;
    }
    //主动停止装填（在没装填完成前停止）
    public virtual void StopReload()
    {
    }
    //生成伤害实体
    public virtual GameObject SpawnDamageEntity(AttackInfo info, bool needNew = true)
    {
        // needNew true takes a pooled copy of the damageEntity prefab; false spawns the
        // damageEntity object itself.
        GameObject obj = null;
        //生成伤害实体
        if (needNew == true)
        {
            obj = PoolManager.SharedInstance.GetEntity(damageEntity);
        }
        else
        {
            obj = damageEntity;
        }
        NetworkServer.Spawn(obj);

        InitDamage(obj, info);

        //添加buff的生成激活
        DamageObject component = obj.GetComponent<DamageObject>();
        // Buffs run after InitDamage, so their changes override the base values it wrote.
        foreach (var item in buffList)
        {
            item.OnDamageEntitySpawn(component);
        }

        // Sends active state and transform as they stand after init and buffs, so clients match
        // the server's final setup.
        RpcSetDamageEntityStatus(obj, obj.activeSelf, obj.transform.position, obj.transform.rotation, obj.transform.localScale);

        return obj;
    }
    protected virtual void InitDamage(GameObject obj, AttackInfo info)
    {
        DamageObject component = obj.GetComponent<DamageObject>();
        // Damage is read once here, so each spawned entity gets its own random roll.
        component.Init(ownerID, owner.Faction, Damage, force, critRate, critDamageMultiple);
        if (component is Bullet && this is RangedWeapon)
        {
            Bullet bullet = component as Bullet;
            RangedWeapon baseWeapon = this as RangedWeapon;
            // Bullet range varies per shot: range 10 with rangeOffset 2 gives 8 to 12.
            bullet.Setup(baseWeapon.shotSpeed, range + UnityEngine.Random.Range(-rangeOffset, rangeOffset), baseWeapon.isPenetration);
        }

        // Activated only after Init and Setup, so the entity never runs with unset values.
        obj.SetActive(true);
    }
    [ClientRpc]
    private void RpcSetDamageEntityStatus(GameObject obj, bool active, Vector3 pos, Quaternion rot, Vector3 localScale)
    {
        // Clients skip a null reference, which covers an entity that has not arrived on this
        // client.
        if (NetworkServer.active || obj == null)
        {
            return;
        }
        obj.SetActive(active);
        obj.transform.position = pos;
        obj.transform.rotation = rot;
        obj.transform.localScale = localScale;
    }
    #region 添加/移除buff
    /// <summary>
    /// 添加buff函数
    /// </summary>
    /// <param name="buff"></param>
    public void AddBuff(WeaponBuff buff)
    {
        // A buff is kept only when its OnCast returns true; otherwise it is not stored.
        if (buff == null)
        {
            return;
        }

        //出现超过9词条军备时，删除最后一个增强词条
        if (buff.IsWeaponIncreaseBuff)
        {
            var buffs = GetIncreaseWeaponBuffs();
            // If nine or more increase buffs already exist, the last one in list order, the newest
            // of them, is removed first and an error is logged.
            if (buffs.Length >= 9)
            {
                RemoveBuff(buffs[buffs.Length - 1]);
                Debug.LogError("出现异常,不可能出现超过9词缀的情况");
            }
        }
        if (buff.OnCast(this))
        {
            buffList.Add(buff);
        }
    }
    /// <summary>
    /// 移除指定类型的buff函数，移除最新的一个buff
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public void RemoveBuff<T>() where T : WeaponBuff
    {
        //注意foreach方法和for方法的遍历顺序
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (buffList[i] is T)
            {
                buffList[i].OnRemove();
                buffList.RemoveAt(i);
                return;
            }
        }
    }
    public bool RemoveBuff(WeaponBuff buff)
    {
        // OnRemove runs before the list check, so it is called even when buff is absent from
        // buffList, and the method then returns false.
        buff.OnRemove();
        return buffList.Remove(buff);
    }
    //清空所有buff
    public void ClearBuff(bool removeDebug = true)
    {
        // Backward iteration keeps RemoveAt from shifting entries not yet visited; with
        // removeDebug false, DebugWeaponBuff entries stay.
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (!removeDebug && buffList[i] is DebugWeaponBuff)
            {
                continue;
            }
            buffList[i].OnRemove();
            buffList.RemoveAt(i);
        }
    }
    //获取所有正面装备词条函数
    public WeaponBuff[] GetIncreaseWeaponBuffs()
    {
        // Keeps buffList order, so the last element is the newest increase buff, which AddBuff
        // relies on.
        List<WeaponBuff> buffs = new List<WeaponBuff>();
        foreach (var item in buffList)
        {
            if (item.IsWeaponIncreaseBuff)
            {
                buffs.Add(item);
            }
        }
        return buffs.ToArray();
    }
    #endregion
    public float GetWeaponOriginalDamage()
    {
        // Table damage for the current StarRate, without buffs, damageMultiple or random spread.
        return GameManager.GetManager<DataManager>().GetWeaponDamageByKey(keyName, StarRate);
    }
    //通过keyName获取武器数据
    public WeaponDefine GetWeaponDefine()
    {
        return GameManager.GetManager<DataManager>().GetWeaponDefine(keyName);
    }
    //获取武器售价
    public virtual int GetWeaponSellPrice()
    {
        // Uses InitalStarRate, so added stars do not raise the price: price 100 at rating 2 gives
        // (100 + 60) * 0.4 = 64.
        return (int)((price + InitalStarRate * 30) * 0.4f);
    }
    //武器贩卖
    public virtual void Sell()
    {
        // The weapon is deactivated on clients rather than destroyed, and coins worth
        // GetWeaponSellPrice drop at its position with isDropFixed set.
        RpcSetActiveFalse();

        CoinDropEvent coinDrop = new CoinDropEvent(GetWeaponSellPrice(), transform.position);
        coinDrop.isDropFixed = true;
        EventDispatcher.Instance.Raise(coinDrop);
    }
    [ClientRpc]
    private void RpcSetActiveFalse()
    {
        //防止被新的场景销毁
        GlobalFunction.CanDestroyOnLoad(gameObject);
        gameObject.SetActive(false);
    }
    //万物的Json交互故事
    public JSONObject Serialize()
    {
        // Only initalStarRate is saved, so added stars are lost on reload; LootObject and SaleItem
        // must both be present on the object.
        return new JSONObject()
        {
            ["KeyName"] = keyName,
            ["StarRate"] = initalStarRate,
            ["IsLoot"] = GetComponent<LootObject>().enabled,
            ["IsSale"] = GetComponent<SaleItem>().enabled
        };
    }

    /// <summary>
    /// Instantiate runs Awake, so the InitalStarRate setter below re-casts the prefab's buffs and
    /// shifts damage from the prefab's rating to the saved one.
    /// </summary>
    public static Weapon Deserialize(JSONNode json)
    {
        DataManager dataManager = GameManager.GetManager<DataManager>();
        GameObject prefab = dataManager.GetPrefabByKey(json["KeyName"]);
        GameObject obj = Instantiate(prefab);

        Weapon equipment = obj.GetComponent<Weapon>();
        equipment.InitalStarRate = json["StarRate"];
        // IsLoot can only switch LootObject on, never off, and IsSale is not read back.
        if (json["IsLoot"])
        {
            obj.GetComponent<LootObject>().enabled = true;
        }

        // Spawned after configuration, so clients receive the adjusted synced values with the
        // spawn.
        NetworkServer.Spawn(obj);
        return equipment;
    }

    //特殊
    public MultiBool isHide = new MultiBool();                                      //隐藏状态
    /// <summary>
    /// Order matters: newest entries come last, which RemoveBuff&lt;T&gt; and the nine-buff cap in
    /// AddBuff depend on.
    /// </summary>
    public List<WeaponBuff> buffList = new List<WeaponBuff>();                      //buff列表
    /// <summary>
    /// now, instant and start share begin's value and ready shares end's, so code cannot tell an
    /// alias from its original.
    /// </summary>
    public enum AttackTime                                                          //攻击时机
    {
        begin,                                                                      //攻击开始动画时
        end,                                                                        //攻击结束动画时
        delay,                                                                      //攻击开始后一定时间
        endDelay,                                                                   //攻击结束后一定时间
        now = begin,
        instant = begin,
        start = begin,
        ready = end,
    }
    /// <summary>
    /// ToString of these names builds the default animation names in Awake, so renaming a member
    /// changes which animations are played.
    /// </summary>
    public enum Type                                                                //武器类型
    {
        ranged,                                                                     //远程
        melee,                                                                      //近战
    }
}
