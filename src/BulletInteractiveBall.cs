/*
 * A ball that behaves like a physics toy instead of a one-shot bullet: friction slows it each
 * frame, and its current speed sets its damage, knockback, spin and squash. Hits from other damage
 * objects, player projectiles or walking creatures add speed and may turn it. Two balls that touch
 * refract off each other and share their average speed, and each hit plays a sound on clients
 * through RpcHit.
 */
using Mirror;
using UnityEngine;

/// <summary>
/// 交互性小球
/// </summary>
public class BulletInteractiveBall : BulletRefraction
{
    [Header("球")]
    public Faction faction;
    public float friction = 0.01f;
    public float mass = 1f;
    public float maxSpeed = 25f;
    public float safeSpeed = 10f;
    public float speedDamageRatio = 10f;
    public float speedForceRatio = 10f;
    public float rotateSpeedRatio = 2f;
    public float speedScaleYRatio = 100f;
    public bool canKick;
    public GameObject rotateBody;
    public SoundMod ballHitSoundMod;
    public ParticleSystem highSpeedParticle;

    protected float lastRefractionTime;

    protected override void Awake()
    {
        base.Awake();
        // The ball starts with its full refraction count and takes its faction from the inspector
        // field.
        remainRefractionTimes = refractionTimes;
        category = DamageCategory.Unknown;
        Faction = faction;
        isPowerPenetration = true;
    }

    public override void Setup(float speed, float range, bool isPenetration = false)
    {
        base.Setup(speed, range, isPenetration);
        // Set again after base setup, so the ball keeps power penetration whatever isPenetration
        // the caller passes.
        isPowerPenetration = true;
    }

    protected override void MoveUpdate()
    {
        base.MoveUpdate();
        // The new speed is written through Networkspeed, loses friction per second and is clamped
        // to 0..maxSpeed.
        Networkspeed = Mathf.Clamp(speed - friction * Time.deltaTime, 0f, maxSpeed);
        // Damage and force only exist above safeSpeed: with defaults, speed 20 gives (20-10)/10 =
        // 1 of each, and speed 10 or less gives 0.
        damage = Mathf.Max((speed - safeSpeed) / speedDamageRatio, 0f);
        force = Mathf.Max((speed - safeSpeed) / speedForceRatio, 0f);
        rotateBody.transform.Rotate(0f, 0f, (transform.right.x < 0 ? 1 : -1) * rotateSpeedRatio * speed);
        // Stretch grows with the square of speed: at 25 with ratio 100, y = 0.0625, so x becomes
        // 1.0625z and y becomes 0.9375z.
        float y = Mathf.Pow(speed / speedScaleYRatio, 2);
        transform.localScale = new Vector3(transform.localScale.z * (1 + y), transform.localScale.z * (1 - y), transform.localScale.z);
        if (highSpeedParticle != null)
        {
            if (speed >= maxSpeed * 0.8f)
            {
                if (!highSpeedParticle.isPlaying)
                {
                    highSpeedParticle.Play();
                }
            }
            else
            {
                highSpeedParticle.Stop();
            }
        }
    }

    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        if (speed > 0f && other.gameObject.layer == LayerMask.NameToLayer("Terrain") || speed > 5f)
        {
            base.OnTriggerEnter2DInside(other);
        }
        DamageObject damageObject = other.GetComponent<DamageObject>();
        if (damageObject != null && damageObject is BulletInteractiveBall)
        {
            // Both balls are stamped with the same time, so when the other ball handles this
            // contact in the same frame it skips the pair.
            if (lastRefractionTime != Time.time)
            {
                lastRefractionTime = (damageObject as BulletInteractiveBall).lastRefractionTime = Time.time;
                Refraction(other);
                (damageObject as BulletInteractiveBall).Refraction(GetComponent<Collider2D>());
                (damageObject as BulletInteractiveBall).Networkspeed = Networkspeed = (speed + (damageObject as BulletInteractiveBall).speed) / 2f;
            }
            return;
        }
        if (damageObject != null && damageObject.category != DamageCategory.Range && !(damageObject is TrapDamage))
        {
            // Non-range hits such as melee push the ball by damage × 5 / mass.
            Networkspeed = speed + damageObject.damage * 5f / mass;
            RpcHit(damageObject.transform.rotation);
            return;
        }
        if (damageObject != null && damageObject.category == DamageCategory.Range)
        {
            // Only player projectiles turn the ball onto their own heading and add damage × 3 /
            // mass.
            if (damageObject.Faction == Faction.Player)
            {
                Networkspeed = speed + damageObject.damage * 3f / mass;
                base.transform.rotation = other.transform.rotation;
                RpcHit(other.transform.rotation);
            }
            if (!(damageObject is Bullet) || !(damageObject as Bullet).isPenetration)
            {
                damageObject.EndDamage();
                return;
            }
        }
        else if (canKick && speed < 5f && !other.isTrigger)
        {
            // A kick needs a nearly still ball (under 5), a solid collider and a creature moving
            // faster than 0.1; the ball gains 2 × MoveSpeed / mass along the creature's velocity.
            CreatureObject creatureObject = other.GetComponent<CreatureObject>();
            if (creatureObject != null && creatureObject.velocity.sqrMagnitude > 0.01f)
            {
                Networkspeed = speed + creatureObject.MoveSpeed * 2f / mass;
                Quaternion rot = Quaternion.FromToRotation(Vector2.right, creatureObject.velocity);
                RpcHit(rot);
            }
        }
    }

    [ClientRpc]
    private void RpcHit(Quaternion rot)
    {
        if (ballHitSoundMod != null)
        {
            ballHitSoundMod.Play();
        }
    }
}
