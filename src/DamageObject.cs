using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

/// <summary>
/// Base of everything that deals damage. On the server, a trigger contact first checks for a
/// clash with another damage object (IsDamageMutex / DamageMutex), and otherwise hits the
/// IDamageable behind the collider when factions allow: a Neutral damage hits every side, any
/// other hits only a different faction, and never the creature whose ID it carries.
/// </summary>
public class DamageObject : NetworkBehaviour, IFaction
{
    /// <summary>
    /// Damage of one hit before a crit.
    /// </summary>
    public float damage;
    /// <summary>
    /// Knockback strength; the hit pushes along forceVector.
    /// </summary>
    public float force;
    /// <summary>
    /// Chance from 0 to 1 that a hit is a crit.
    /// </summary>
    public float critRate;
    /// <summary>
    /// A crit multiplies the damage by this.
    /// </summary>
    public float critMultiple = GlobalConstant.DefaultCritMultiple;
    /// <summary>
    /// Seconds before the same target can be hit again. Above zero, a target that stays inside is
    /// hit again each time the cooldown has passed; zero means one hit per contact.
    /// </summary>
    public float damageCooldown;
    public DamageCategory category;
    public NorbeVex.DamageAttribute attribute;
    /// <summary>
    /// Knockback of the next hit. Set to transform.right * force before a contact hit; subclasses
    /// may set another direction before calling DetectDamage.
    /// </summary>
    [HideInInspector]
    public Vector3 forceVector;
    [HideInInspector]
    public List<Effect> effectList = new List<Effect>();

    /// <summary>
    /// Owner's ID: the owner is never hit by its own damage.
    /// </summary>
    public int ID { get; set; }

    public Faction Faction { get; set; }

    /// <summary>
    /// False stops this object from hitting anything; clashes still happen.
    /// </summary>
    public bool CanDamage { get; set; } = true;

    /// <summary>
    /// Raised after each hit.
    /// </summary>
    public event Action OnDamage;
    /// <summary>
    /// Raised after this object has clashed with another damage object.
    /// </summary>
    public event Action OnDamageMutex;
    /// <summary>
    /// Raised with the position where the damage ended.
    /// </summary>
    public event Action<Vector3> OnDamageEnd;

    // Frame and time of the last hit on each target, for the one-hit-per-frame rule and
    // damageCooldown.
    private readonly Dictionary<IDamageable, KeyValuePair<int, float>> hitRecords = new Dictionary<IDamageable, KeyValuePair<int, float>>();

    #region life cycle
    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
        hitRecords.Clear();
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void Update()
    {
    }
    #endregion

    /// <summary>
    /// Sets owner, faction and hit values. A null dmg keeps the damage the object already has.
    /// The effects are copied into a new list and each one is cast on this object.
    /// </summary>
    public virtual void Init(int ownerID, Faction faction,
        float? dmg = null, float force = 0,
        float critRate = 0, float critMultiple = GlobalConstant.DefaultCritMultiple,
        List<Effect> effectList = null)
    {
        ID = ownerID;
        Faction = faction;
        if (dmg.HasValue)
        {
            damage = dmg.Value;
        }
        this.force = force;
        this.critRate = critRate;
        this.critMultiple = critMultiple;
        forceVector = transform.right * force;
        hitRecords.Clear();

        this.effectList = new List<Effect>();
        if (effectList != null)
        {
            foreach (var effect in effectList)
            {
                AddEffect(effect);
            }
        }
    }

    /// <summary>
    /// Init that keeps the damage the object already has, with no force or crit, and sets
    /// damageCooldown (a null cooldown keeps the current one). The extra effects come as a params
    /// list, so calls that pass a damage by position still bind to the main Init.
    /// </summary>
    public void Init(int ownerID, Faction faction, float? damageCooldown, params Effect[] effects)
    {
        Init(ownerID, faction, null, 0, 0, GlobalConstant.DefaultCritMultiple, new List<Effect>(effects));
        if (damageCooldown.HasValue)
        {
            this.damageCooldown = damageCooldown.Value;
        }
    }

    /// <summary>
    /// Adds an effect and casts it on this object at once.
    /// </summary>
    public void AddEffect(Effect effect)
    {
        if (effect == null)
        {
            return;
        }
        effectList.Add(effect);
        effect.OnCast(this);
    }

    /// <summary>
    /// Ends the damage: listeners get the end position, and the object is unspawned and
    /// deactivated, which returns a pooled one to its pool. An object already inactive is left
    /// alone.
    /// </summary>
    public virtual void EndDamage()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (OnDamageEnd != null)
        {
            OnDamageEnd.Invoke(transform.position);
        }
        NetworkServer.UnSpawn(gameObject);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Whether this object may hit what stands behind the collider: it can damage, the collider
    /// (or a parent) is IDamageable, that target is not the owner, its faction is hostile, and a
    /// creature is still alive.
    /// </summary>
    public bool CanTrigger(Collider2D other)
    {
        if (!CanDamage || other == null)
        {
            return false;
        }
        IDamageable target = other.GetComponentInParent<IDamageable>();
        if (target == null)
        {
            return false;
        }

        Faction? targetFaction = null;
        if (target is IFaction factionTarget)
        {
            if (factionTarget.ID == ID)
            {
                return false;
            }
            targetFaction = factionTarget.Faction;
        }
        else if (target is IPetAttackable attackable)
        {
            targetFaction = attackable.Faction;
        }
        // Neutral damage hits every side; a target with no faction is hit by everyone.
        if (targetFaction.HasValue && Faction != Faction.Neutral && targetFaction.Value == Faction)
        {
            return false;
        }

        CreatureObject creature = target as CreatureObject;
        if (creature != null && !creature.isAlive)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Hits the IDamageable behind the collider once. The effects' OnDamageBefore may change
    /// damage and forceVector for this hit only; the crit is rolled on the result, the target
    /// gets the DamageInfo, then OnDamageAfter runs and OnDamage is raised. Effects run only on a
    /// creature the hit can hurt. A target is hit at most once a frame (a creature may own
    /// several colliders) and not again within damageCooldown.
    /// </summary>
    public virtual void DetectDamage(Collider2D other)
    {
        IDamageable target = other.GetComponentInParent<IDamageable>();
        if (target == null || !CanHitAgain(target))
        {
            return;
        }
        hitRecords[target] = new KeyValuePair<int, float>(Time.frameCount, Time.time);

        CreatureObject creature = target as CreatureObject;
        bool withEffects = creature != null && creature.CanHurt;
        float baseDamage = damage;
        Vector3 baseForceVector = forceVector;

        if (withEffects)
        {
            foreach (var effect in effectList.ToArray())
            {
                effect.OnDamageBefore(this, creature);
            }
        }

        DamageInfo damageInfo = new DamageInfo
        {
            ownerID = ID,
            faction = Faction,
            damage = damage,
            category = category,
            attribute = attribute,
            forceVector = forceVector,
            position = HitPosition(other),
        };
        if (critRate > 0 && UnityEngine.Random.Range(0f, 1f) < critRate)
        {
            damageInfo.isCrit = true;
            damageInfo.damage *= critMultiple;
        }

        target.OnDamage(damageInfo);

        if (withEffects)
        {
            foreach (var effect in effectList.ToArray())
            {
                effect.OnDamageAfter(this, creature, damageInfo);
            }
        }

        damage = baseDamage;
        forceVector = baseForceVector;

        if (OnDamage != null)
        {
            OnDamage.Invoke();
        }
    }

    /// <summary>
    /// Trigger entry, server only: a clash with another owner's damage object goes to
    /// DamageMutex, anything else to OnTriggerEnter2DInside.
    /// </summary>
    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (!NetworkServer.active || other == null)
        {
            return;
        }

        DamageObject otherDamage = other.GetComponent<DamageObject>();
        if (otherDamage != null && otherDamage != this && otherDamage.ID != ID
            && (otherDamage.Faction != Faction || Faction == Faction.Neutral)
            && IsDamageMutex(otherDamage))
        {
            DamageMutex(otherDamage);
            if (OnDamageMutex != null)
            {
                OnDamageMutex.Invoke();
            }
            return;
        }

        OnTriggerEnter2DInside(other);
    }

    /// <summary>
    /// Hits a target that entered. Creatures are hit through their trigger hitbox only, so a
    /// creature whose hitbox is off (dodging) is not hit through its solid body.
    /// </summary>
    public virtual void OnTriggerEnter2DInside(Collider2D other)
    {
        if (!IsHitbox(other) || !CanTrigger(other))
        {
            return;
        }
        forceVector = transform.right * force;
        DetectDamage(other);
    }

    /// <summary>
    /// Whether this object clashes with the other damage object; none by default.
    /// </summary>
    protected virtual bool IsDamageMutex(DamageObject dmg)
    {
        return false;
    }

    /// <summary>
    /// A clash ends the other damage object.
    /// </summary>
    protected virtual void DamageMutex(DamageObject dmg)
    {
        dmg.EndDamage();
    }

    /// <summary>
    /// A creature's solid body collider is not a hitbox; every other collider is.
    /// </summary>
    protected static bool IsHitbox(Collider2D other)
    {
        return other.isTrigger || !(other.GetComponentInParent<IDamageable>() is CreatureObject);
    }

    // With a cooldown, a target that stays inside is hit again once it has passed.
    private void OnTriggerStay2D(Collider2D other)
    {
        if (damageCooldown > 0)
        {
            OnTriggerEnter2D(other);
        }
    }

    private bool CanHitAgain(IDamageable target)
    {
        KeyValuePair<int, float> record;
        if (!hitRecords.TryGetValue(target, out record))
        {
            return true;
        }
        if (record.Key == Time.frameCount)
        {
            return false;
        }
        return damageCooldown <= 0 || Time.time - record.Value >= damageCooldown;
    }

    // The point of the target's collider bounds nearest to this object.
    private Vector3 HitPosition(Collider2D other)
    {
        Vector3 pos = transform.position;
        Bounds bounds = other.bounds;
        pos.x = Mathf.Clamp(pos.x, bounds.min.x, bounds.max.x);
        pos.y = Mathf.Clamp(pos.y, bounds.min.y, bounds.max.y);
        return pos;
    }
}
