/*
 * Implements a melee area that, every damageInterval in Update, damages the trigger colliders it
 * overlaps and knocks them away from its centre. Ranged damage touching it is mutually exclusive.
 * Each Bullet is reflected as a new bullet owned by this attacker, carrying the same damage and
 * flying in reverse at speed 20. The original object is then unspawned and hidden, whether or not
 * it was a Bullet. Trigger entry is left empty, so hits come only from the periodic scan.
 */
using Mirror;
using UnityEngine;

public class ReboundMeleePeriodDamage : DamageObject
{
    /// <summary>
    /// The collider used as the overlap shape.
    /// </summary>
    Collider2D area;
    float dmgTimer;
    public float damageInterval = 0.15f;

    protected override void Start()
    {
        base.Start();
        category = DamageCategory.Melee;
        area = GetComponent<Collider2D>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        dmgTimer = 0;
    }

    protected override void Update()
    {
        base.Update();
        dmgTimer += Time.deltaTime;
        if (dmgTimer > damageInterval)
        {
            dmgTimer = 0;
            // At most 20 overlapping colliders on this layer's collision layers are checked per
            // tick.
            ContactFilter2D contactFilter = default(ContactFilter2D);
            contactFilter.useTriggers = true;
            contactFilter.SetLayerMask(Physics2D.GetLayerCollisionMask(gameObject.layer));
            contactFilter.useLayerMask = true;
            Collider2D[] colliders = new Collider2D[20];
            int count = Physics2D.OverlapCollider(area, contactFilter, colliders);
            for (int i = 0; i < count; i++)
            {
                if (colliders[i].isTrigger && CanTrigger(colliders[i]))
                {
                    // The knockback is set for each target before DetectDamage, pointing from this
                    // object to the target with magnitude force.
                    forceVector = (colliders[i].transform.position - transform.position).normalized * force;
                    DetectDamage(colliders[i]);
                }
            }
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
        if (dmg is Bullet)
        {
            // 产生反向子弹
            var obj = PoolManager.SharedInstance.GetEntity(dmg.gameObject);
            var b = obj.GetComponent<Bullet>();
            var old = dmg.GetComponent<Bullet>();
            // The reflected bullet keeps the old bullet's full damage, force, crit, range and
            // penetration but takes this attacker's ID and faction and none of the old effects.
            b.Init(ID, Faction, old.damage, old.force, old.critRate, old.critMultiple, null);
            b.Setup(20f, old.range, old.isPenetration);
            b.transform.position = old.transform.position;
            // Rotating by 180 degrees reverses the heading, so a bullet at 30 degrees leaves at
            // 210.
            b.transform.rotation = Quaternion.Euler(0, 0, 180) * old.transform.rotation;
            NetworkServer.Spawn(obj);
        }
        // Runs for every mutex object, so a ranged object that is not a Bullet is removed without
        // any reflection.
        NetworkServer.UnSpawn(dmg.gameObject);
        dmg.gameObject.SetActive(false);
    }

    // 用Update执行，注意防止重复伤害
    public override void OnTriggerEnter2DInside(Collider2D other)
    {

    }
}
