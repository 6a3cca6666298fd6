/*
 * Implements a timed damage area that, on the server, ends itself after duration seconds and
 * damages whatever overlaps it every damageInterval. Trigger entry does nothing, so the periodic
 * scan is the only way it hits. Clients run only the base Update.
 */
using Mirror;
using UnityEngine;

public class PeriodDamage : DamageObject
{
    public float duration;
    float timer;
    protected Collider2D area;
    float dmgTimer;
    public float damageInterval = 1;

    protected override void Start()
    {
        base.Start();
        area = GetComponent<Collider2D>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        timer = 0;
        dmgTimer = 0;
    }

    protected override void Update()
    {
        base.Update();

        if (!NetworkServer.active)
        {
            return;
        }

        timer += Time.deltaTime;
        // Once the elapsed time passes duration, EndDamage runs before the object is hidden and
        // unspawned.
        if (timer > duration)
        {
            EndDamage();
            gameObject.SetActive(false);
            NetworkServer.UnSpawn(gameObject);
        }

        dmgTimer += Time.deltaTime;
        // With the default interval of 1, a scan happens in the first frame where more than 1 s
        // has built up since the last one.
        if (dmgTimer > damageInterval)
        {
            dmgTimer = 0;
            // Scans at most 20 overlaps on the layers this layer collides with. Unlike the melee
            // versions, it applies no isTrigger check and no knockback direction.
            ContactFilter2D contactFilter = default(ContactFilter2D);
            contactFilter.useTriggers = true;
            contactFilter.SetLayerMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
            contactFilter.useLayerMask = true;
            Collider2D[] colliders = new Collider2D[20];
            int count = Physics2D.OverlapCollider((Collider2D)area, contactFilter, colliders);
            for (int i = 0; i < count; i++)
            {
                if (CanTrigger(colliders[i]))
                {
                    DetectDamage(colliders[i]);
                }
            }
        }
    }

    // 用Update执行，注意防止重复伤害
    public override void OnTriggerEnter2DInside(Collider2D other)
    {

    }
}
