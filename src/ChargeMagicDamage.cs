/*
 * Freezes the owner while the charge lasts and keeps a pooled target sign on the nearest hurtable
 * creature, or 5 units ahead of the owner when there is none. BeginView locks the owner and takes
 * out the sign, UpdateView re-picks the target and moves the sign each frame, and HideView unlocks
 * the owner and puts the sign back. On the server, a drop-fire entity is spawned over the sign
 * every attackDuration seconds. Both lock calls use the key "ChargeMagicDamage", so they cancel
 * each other.
 */
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Charge magic damage.
/// </summary>
public class ChargeMagicDamage : ChargeDamage
{
    /// <summary>
    /// The target sign prefab.
    /// </summary>
    public GameObject targetSignPrefab;

    /// <summary>
    /// The drop fire prefab.
    /// </summary>
    public GameObject dropFirePrefab;

    /// <summary>
    /// The startup duration.
    /// </summary>
    public float startupDuration = 0.5f;

    /// <summary>
    /// The attack duration.
    /// </summary>
    public float attackDuration = 0.5f;
    //The target sign.
    private GameObject targetSign;
    //The target follow.
    private CreatureObject target;
    //Record last attack time.
    private float lastAttackTime;

    /// <summary>
    /// Begins the view.
    /// </summary>
    protected override void BeginView()
    {
        if (owner != null)
        {
            owner.SetCanNotMove("ChargeMagicDamage");
            owner.Idle();
        }
        if (targetSign == null)
        {
            targetSign = PoolManager.SharedInstance.TakeOutEntity(targetSignPrefab);
        }
        // Backdates the last attack so the first drop comes startupDuration after the start. For
        // example, with attackDuration 0.5 and startupDuration 0.2, lastAttackTime is now minus
        // 0.3, so the first fire falls at now plus 0.2.
        lastAttackTime = Time.time - (attackDuration - startupDuration);
    }

    /// <summary>
    /// Ends the charge.
    /// </summary>
    protected override void HideView()
    {
        if (owner != null)
        {
            owner.SetCanMove("ChargeMagicDamage");
        }
        target = null;
        if (targetSign != null)
        {
            PoolManager.SharedInstance.PutBackEntity(targetSign);
            targetSign = null;
        }
    }

    /// <summary>
    /// Updates the view.
    /// </summary>
    protected override void UpdateView()
    {
        // Drops a target that died, became unhurtable, changed faction or moved too far, so a new
        // one is searched for this frame.
        if (CanNotHurt(target))
        {
            target = null;
        }
        if (target == null)
        {
            // Monsters search the Player layer; every other faction searches the Enemy layer.
            int layerMask = 1 << LayerMask.NameToLayer(Faction == Faction.Monster ? "Player" : "Enemy");
            Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, range, layerMask);
            float closestDistance = float.MaxValue;
            foreach (var col in cols)
            {
                CreatureObject item = col.GetComponentInParent<CreatureObject>();
                if (item == null || CanNotHurt(item))
                {
                    continue;
                }
                else
                {
                    // Squared distances keep the same order as real distances, so the closest
                    // creature wins without a square root.
                    float distance = Vector2.SqrMagnitude(col.transform.position - transform.position);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        target = item;
                    }
                }
            }
        }
        var pos = owner.transform.position + owner.transform.right * 5;
        // The sign moves on every peer so clients see it, while only the server goes on to spawn
        // fire.
        targetSign.transform.position = (target == null) ? pos : target.transform.position;
        if (!NetworkServer.active)
        {
            return;
        }
        if (lastAttackTime + attackDuration < Time.time)
        {
            lastAttackTime = Time.time;
            GameObject dropFire = PoolManager.SharedInstance.GetEntity(dropFirePrefab);
            dropFire.transform.position = targetSign.transform.position + Vector3.up;
            // With no target the fire follows nothing and falls at the sign's point.
            dropFire.GetComponent<FollowTarget>().SetTarget((target == null) ? null : target.Center);
            MagicBookDropFire dropFireComp = dropFire.GetComponent<MagicBookDropFire>();
            dropFireComp.Init(ID, Faction, damage, force, critRate, critMultiple, effectList);
            NetworkServer.Spawn(dropFire);
            dropFireComp.Fire();
        }
    }

    /// <summary>
    /// Shoud ignore the creature.
    /// </summary>
    /// <param name="creature">Creature.</param>
    private bool CanNotHurt(CreatureObject creature)
    {
        // 225 is 15 squared, so creatures more than 15 units from this object are ignored whatever
        // the range.
        return creature == null || creature.Faction == Faction || !creature.isAlive || creature.CanNotBeHurt || Vector2.SqrMagnitude(creature.transform.position - transform.position) > 225f;
    }
}
