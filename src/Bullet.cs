using System;
using Mirror;
using UnityEngine;

/// <summary>
/// A flying ranged hit. Each frame it moves speed units a second along transform.right (or by the
/// movement set with SetupMovement) and adds the step to distance; on the server it ends once
/// distance passes range. It ends on the first creature it hits unless isPenetration, and on
/// other damageable objects (crates, shields) unless isPowerPenetration. On terrain it bounces
/// while refractions remain (a BulletRefraction always bounces) and ends otherwise.
/// </summary>
public class Bullet : DamageObject
{
    [SyncVar]
    public float speed;
    public float Networkspeed { get { return speed; } set { speed = value; } }
    public float range;
    /// <summary>
    /// Distance flown since it was enabled or set up.
    /// </summary>
    [HideInInspector]
    public float distance;
    /// <summary>
    /// Passes through creatures it hits.
    /// </summary>
    public bool isPenetration;
    /// <summary>
    /// Also passes through other damageable objects; Setup clears it.
    /// </summary>
    [HideInInspector]
    public bool isPowerPenetration;
    /// <summary>
    /// Bounces off terrain each flight starts with.
    /// </summary>
    public int refractionTimes;
    [HideInInspector]
    public int remainRefractionTimes;
    /// <summary>
    /// Prefab scale, restored when the bullet is enabled again.
    /// </summary>
    protected Vector3 initalScale;

    private Action<Bullet> movement;
    private int movementPriority = int.MinValue;
    private static int terrainLayer = -1;

    protected override void Awake()
    {
        base.Awake();
        category = DamageCategory.Range;
        initalScale = transform.localScale;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        distance = 0;
        remainRefractionTimes = refractionTimes;
        transform.localScale = initalScale;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // A pooled bullet starts its next flight straight.
        SetupMovement(null);
    }

    protected override void Update()
    {
        base.Update();
        MoveUpdate();
    }

    /// <summary>
    /// Starts a flight: speed, range and penetration are set, distance and bounces start over,
    /// and power penetration is cleared.
    /// </summary>
    public virtual void Setup(float speed, float range, bool isPenetration = false)
    {
        Networkspeed = speed;
        this.range = range;
        this.isPenetration = isPenetration;
        isPowerPenetration = false;
        distance = 0;
        remainRefractionTimes = refractionTimes;
    }

    /// <summary>
    /// Replaces the straight flight with move, called each frame instead. A movement of lower
    /// priority than the current one is ignored; null goes back to straight flight.
    /// </summary>
    public void SetupMovement(Action<Bullet> move, int priority = 0)
    {
        if (move == null)
        {
            movement = null;
            movementPriority = int.MinValue;
            return;
        }
        if (movement != null && priority < movementPriority)
        {
            return;
        }
        movement = move;
        movementPriority = priority;
    }

    /// <summary>
    /// One frame of flight. With speed 10 and range 5 the bullet ends on the frame its distance
    /// passes 5, about half a second after launch.
    /// </summary>
    protected virtual void MoveUpdate()
    {
        float step = speed * Time.deltaTime;
        if (movement != null)
        {
            movement(this);
        }
        else
        {
            transform.position += transform.right * step;
        }
        distance += step;

        if (distance > range && NetworkServer.active)
        {
            EndDamage();
        }
    }

    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (IsHitbox(other) && CanTrigger(other))
        {
            bool isCreature = other.GetComponentInParent<IDamageable>() is CreatureObject;
            forceVector = transform.right * force;
            // Effects run inside DetectDamage and may turn penetration on for this very hit.
            DetectDamage(other);
            if (isCreature ? isPenetration || isPowerPenetration : isPowerPenetration)
            {
                OnPenetration(other);
            }
            else
            {
                EndDamage();
            }
            return;
        }

        if (IsTerrain(other))
        {
            if (remainRefractionTimes > 0 || this is BulletRefraction)
            {
                Refraction(other);
            }
            else
            {
                EndDamage();
            }
        }
    }

    /// <summary>
    /// Called when the bullet flies on through what it hit.
    /// </summary>
    public virtual void OnPenetration(Collider2D other)
    {
    }

    /// <summary>
    /// Bounces off the collider: the heading is mirrored about the surface normal at the contact
    /// and one remaining refraction is used up.
    /// </summary>
    public void Refraction(Collider2D other)
    {
        if (remainRefractionTimes > 0)
        {
            remainRefractionTimes--;
        }

        Vector2 dir = transform.right;
        Vector2 normal = SurfaceNormal(other, dir);
        // Only a heading into the surface is mirrored, so a bullet already leaving keeps going.
        if (Vector2.Dot(dir, normal) < 0)
        {
            dir = Vector2.Reflect(dir, normal);
            transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        }
    }

    // The normal of the collider's surface where the bullet meets it: a ray cast back along the
    // flight finds the face; without a hit the nearer side of the bounds decides.
    private Vector2 SurfaceNormal(Collider2D other, Vector2 dir)
    {
        float back = Mathf.Max(1f, speed * Time.deltaTime * 2f);
        Vector2 origin = (Vector2)transform.position - dir * back;
        foreach (var hit in Physics2D.RaycastAll(origin, dir, back * 2f, 1 << other.gameObject.layer))
        {
            if (hit.collider == other && hit.normal != Vector2.zero)
            {
                return hit.normal;
            }
        }

        Bounds bounds = other.bounds;
        Vector2 offset = transform.position - bounds.center;
        float gapX = bounds.extents.x - Mathf.Abs(offset.x);
        float gapY = bounds.extents.y - Mathf.Abs(offset.y);
        if (gapX < gapY)
        {
            return new Vector2(offset.x < 0 ? -1 : 1, 0);
        }
        return new Vector2(0, offset.y < 0 ? -1 : 1);
    }

    private static bool IsTerrain(Collider2D other)
    {
        if (terrainLayer < 0)
        {
            terrainLayer = LayerMask.NameToLayer("Terrain");
        }
        return other.gameObject.layer == terrainLayer;
    }
}
