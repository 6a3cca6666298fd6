/*
 * A timed bomb that latches onto the first creature of another faction it touches and follows that
 * creature's center until the inherited timer makes it explode. Update drops the attachment once
 * the touched collider is disabled or destroyed or the creature dies. Disabling the object also
 * clears it, so a pooled bomb starts unattached.
 */
using Mirror;
using NorbeVex;
using UnityEngine;

public class BulletBombSticky : BulletBombTimeOut
{
    public DynamicY dynamicY;

    private bool isSticky;
    private Collider2D targetCollider;
    private CreatureObject targetCreature;

    protected override void Update()
    {
        base.Update();

        // A destroyed, disabled or dead target detaches the bomb. The timer keeps running, but the
        // bomb stops following.
        if (isSticky)
        {
            if (null == targetCollider || !targetCollider.isActiveAndEnabled ||
                null == targetCreature || !targetCreature.isAlive)
            {
                Reset();
            }
        }
    }

    public override void OnTriggerEnter2D(Collider2D other)
    {
        // An attached bomb ignores further contacts, so only the first enemy touched counts.
        if (isSticky) return;

        var receiveDamage = other.GetComponentInParent<CreatureObject>();
        if (receiveDamage != null && receiveDamage.Faction != Faction)
        {
            Sticky(other, receiveDamage);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        Reset();
    }

    private void Sticky(Collider2D collider, CreatureObject creature)
    {
        isSticky = true;
        targetCollider = collider;
        targetCreature = creature;
        SetupMovement(null);

        // The offset keeps the contact point but pulls it 0.2 units toward the center. For a bomb
        // at (1,0) and a center at (0,0), this gives (1,0) + (-1,0)*0.2 = (0.8,0).
        var offset = transform.position - creature.Center.position + (creature.Center.position - transform.position).normalized * 0.2f;
        GetComponent<FollowTarget>().SetTarget(creature.Center, offset);

        if (dynamicY != null)
        {
            dynamicY.SetTarget(creature.bodyRenderer.GetComponent<StaticY>());
        }
    }

    private void Reset()
    {
        // Detaching zeroes Networkspeed and clears the follow and sorting targets, returning the
        // bomb to its unattached state.
        Networkspeed = 0;
        targetCollider = null;
        targetCreature = null;
        GetComponent<FollowTarget>().SetTarget(null, null);

        if (dynamicY != null)
        {
            dynamicY.SetTarget(null);
        }

        isSticky = false;
    }
}
