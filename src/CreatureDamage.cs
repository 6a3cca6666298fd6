using UnityEngine;

/// <summary>
/// Creature damage.
/// </summary>
public class CreatureDamage : DamageObject
{
    //The init of the damage object.
    private bool isInit;
    //The creature belong.
    private CreatureObject target;

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        target = GetComponentInParent<CreatureObject>();
        if (target != null)
        {
            // Owner ID and faction come from the parent creature, with no crit and a multiplier of
            // 2.
            Init(target.ID, target.Faction, damage, force, 0f, 2f, null);
        }
        isInit = true;
    }

    /// <summary>
    /// Init keeping damage and force, with contact hits repeated damageSpeed times a second on a
    /// target that stays in touch (2 gives a hit every 0.5 s); 0 hits once per touch.
    /// </summary>
    public void Init(int ownerID, Faction faction, float damageSpeed)
    {
        Init(ownerID, faction, damage, force, 0f, 2f, null);
        damageCooldown = damageSpeed > 0 ? 1f / damageSpeed : 0f;
    }

    /// <summary>
    /// Raises the trigger enter2 d inside event.
    /// </summary>
    /// <param name="other">Other.</param>
    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        // No contact damage is done before Start has run or after the owning creature dies.
        if (!isInit || (target != null && !target.isAlive))
        {
            return;
        }
        base.OnTriggerEnter2DInside(other);
    }

    /// <summary>
    /// Detects the damage.
    /// </summary>
    /// <param name="other">Other.</param>
    public override void DetectDamage(Collider2D other)
    {
        // Knockback points from this object toward the victim, scaled by force.
        forceVector = (other.transform.position - transform.position).normalized * force;
        base.DetectDamage(other);
    }
}
