/*
 * Implements a melee hitbox whose collider is live only for damageDuration after each enable, and
 * whose Init adds a short melee stun. Ranged damage objects that touch it count as mutually
 * exclusive. A Bullet among them is either turned into one or two rebound bullets owned by this
 * attacker, chosen by ReboundBulletLevel, or passed to the base handling.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

public class MeleeDamage : DamageObject
{
    /// <summary>
    /// The trigger collider on this object; Update switches it off once damageDuration has passed.
    /// </summary>
    protected Collider2D dmgArea;
    /// <summary>
    /// 持续伤害时间
    /// </summary>
    public float damageDuration = 0.1f;
    /// <summary>
    /// Seconds since the last enable, reset to 0 in OnEnable.
    /// </summary>
    private float timer = 0;

    /// <summary>
    /// 反弹子弹等级
    /// </summary>
    public int ReboundBulletLevel
    {
        get; set;
    }

    protected override void Awake()
    {
        base.Awake();
        dmgArea = GetComponent<Collider2D>();
        category = DamageCategory.Melee;
    }

    public override void Init(int ownerID, Faction faction,
        float? damage = null, float force = 0,
        float critRate = 0, float critMultiple = GlobalConstant.DefaultCritMultiple,
        List<Effect> effectList = null)
    {
        // Each Init adds a new 0.2 stun effect and resets ReboundBulletLevel to 0, so a rebound
        // level has to be set after Init.
        base.Init(ownerID, faction, damage, force, critRate, critMultiple, effectList);

        // 添加效果
        AddEffect(new EffectStunByMelee(0.2f));

        // 重置反弹子弹等级
        ReboundBulletLevel = 0;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        timer = 0;
        dmgArea.enabled = true;
    }

    protected override void Update()
    {
        base.Update();
        // 计时
        timer += Time.deltaTime;
        // A damageDuration of zero or less leaves the collider on. Example: with 0.1 and 0.016 s
        // frames, it turns off on the seventh frame, when timer reaches 0.112.
        if (dmgArea.enabled && damageDuration > 0 && timer > damageDuration)
        {
            // 隐藏范围
            timer = 0;
            dmgArea.enabled = false;
        }
    }

    protected override bool IsDamageMutex(DamageObject dmg)
    {
        // 反弹子弹
        if (dmg.category == DamageCategory.Range)
        {
            return true;
        }

        return false;
    }

    protected override void DamageMutex(DamageObject dmg)
    {
        // Ranged objects that are not Bullets fall through and nothing happens to them.
        if (dmg is Bullet)
        {
            // 产生反弹子弹
            if (ReboundBulletLevel > 0)
            {
                switch (ReboundBulletLevel)
                {
                    case 1:
                        // Each rebound gets a third of this hit's damage, so 30 damage gives 10
                        // per bullet. Level 2 fires two bullets offset ±0.5 along transform.up,
                        // and level 3 adds tracking movement to both.
                        ReboundBullet(dmg, damage / 3, 15);
                        break;
                    case 2:
                        ReboundBullet(dmg, damage / 3, 30, -0.5f);
                        ReboundBullet(dmg, damage / 3, 30, 0.5f);
                        break;
                    case 3:
                        ReboundBullet(dmg, damage / 3, 20, -0.5f).gameObject.AddComponent<BulletMovementTrack>();
                        ReboundBullet(dmg, damage / 3, 20, 0.5f).gameObject.AddComponent<BulletMovementTrack>();
                        break;
                }
                // The incoming bullet is consumed once its rebounds exist.
                NetworkServer.UnSpawn(dmg.gameObject);
                dmg.gameObject.SetActive(false);
            }
            else
            {
                base.DamageMutex(dmg);
            }
        }
    }

    /// <summary>
    /// Takes a pooled object for the incoming bullet, gives it to this attacker's ID and faction,
    /// and keeps the bullet's force, crit and penetration but none of its effects. It starts at the
    /// old bullet's spot plus the offset, faces the way this hitbox faces, and is then spawned on
    /// the network.
    /// </summary>
    protected Bullet ReboundBullet(DamageObject dmg, float damage, float speed, float offset = 0)
    {
        var obj = PoolManager.SharedInstance.GetEntity(dmg.gameObject);
        var b = obj.GetComponent<Bullet>();
        b.Init(ID, Faction, damage, dmg.force, dmg.critRate, dmg.critMultiple, null);
        b.Setup(speed, 20f, (dmg as Bullet).isPenetration);
        b.transform.position = dmg.transform.position + transform.up * offset;
        b.transform.rotation = transform.rotation;
        NetworkServer.Spawn(obj);
        return obj.GetComponent<Bullet>();
    }
}
