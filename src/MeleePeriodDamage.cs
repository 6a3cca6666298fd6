/*
 * Implements melee damage that hits on a timer rather than on trigger entry. Start sets
 * damageDuration to 0 so the inherited Update never disables the collider, and trigger entry is
 * left empty.
 */
using Mirror;
using UnityEngine;

public class MeleePeriodDamage : MeleeDamage
{
    protected Collider2D area;
    float dmgTimer;
    public float damageInterval = 0.15f;

    protected override void Start()
    {
        base.Start();
        category = DamageCategory.Melee;
        area = GetComponent<Collider2D>();
        damageDuration = 0;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        dmgTimer = 0;
    }

    /// <summary>
    /// In FixedUpdate, Time.deltaTime is the fixed step. With 0.02 s steps and the default interval
    /// of 0.15, a scan happens every eighth step, at 0.16 s.
    /// </summary>
    private void FixedUpdate()
    {
        dmgTimer += Time.deltaTime;
        if (dmgTimer > damageInterval)
        {
            dmgTimer = 0;
            // Scans at most 20 overlapping colliders on the layers this layer collides with,
            // trigger colliders included. Any overlaps beyond 20 are not returned.
            ContactFilter2D contactFilter = default(ContactFilter2D);
            contactFilter.useTriggers = true;
            contactFilter.SetLayerMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
            contactFilter.useLayerMask = true;
            Collider2D[] colliders = new Collider2D[20];
            int count = Physics2D.OverlapCollider((Collider2D)area, contactFilter, colliders);
            for (int i = 0; i < count; i++)
            {
                if (colliders[i].isTrigger)
                {
                    if (CanTrigger(colliders[i]))
                    {
                        // The knockback is set for each target just before DetectDamage, pushing
                        // it straight away from this object's centre with magnitude force.
                        forceVector = (colliders[i].transform.position - transform.position).normalized * force;
                        DetectDamage(colliders[i]);
                    }
                }
            }
        }
    }

    // 用FixedUpdate执行，注意防止重复伤害
    public override void OnTriggerEnter2DInside(Collider2D other)
    {

    }
}
