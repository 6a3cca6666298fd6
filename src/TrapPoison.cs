/*
 * Poison area that, on the server, checks every tickDuraction seconds which colliders on the
 * Player or Enemy layers overlap it. It asks ClientManager to poison each valid creature that is
 * not already poisoned, immune or unable to be hurt. For creatures that are not players, the
 * amount is scaled by damageMultipleToEnemy. Entering the trigger does nothing, so poison comes
 * only from this scan.
 */
using UnityEngine;
using Mirror;
using NorbeVex;

public class TrapPoison : TrapDamage
{
    public float damageMultipleToEnemy = 1;
    public int tick = 2;
    float tickDuraction = .1f;

    Collider2D area;
    ContactFilter2D contactFilter;

    float tickTimer;

    protected override void Awake()
    {
        base.Awake();
        attribute = DamageAttribute.Poison;
        area = GetComponent<Collider2D>();
        contactFilter = new ContactFilter2D();
        contactFilter.useTriggers = true;
        contactFilter.SetLayerMask((1 << LayerMask.NameToLayer("Player") | (1 << LayerMask.NameToLayer("Enemy"))));
        contactFilter.useLayerMask = true;
    }


    protected override void Update()
    {
        base.Update();

        if (!NetworkServer.active)
        {
            return;
        }

        tickTimer += Time.deltaTime;
        // tickTimer resets to 0 and drops any remainder; with 0.016-second frames, six frames sum
        // to 0.096 and the seventh passes 0.1.
        if(tickTimer > tickDuraction)
        {
            tickTimer = 0;
            // At most 20 overlaps are read per check, and any beyond that are not processed on
            // this tick.
            var colliders = new Collider2D[20];
            int count = Physics2D.OverlapCollider(area, contactFilter, colliders);

            for (int i = 0; i < count; i++)
            {                
                if (IsTrapValid(colliders[i]))
                {
                    CreatureObject creature = colliders[i].GetComponent<CreatureObject>();
                    if (!creature.IsBuffExsit<BuffDOTPoison>() && !creature.CanNotBeHurt
                        && !creature.IsBuffExsit<BuffImmunePoison>())
                    {
                        // A creature of the trap's own faction is skipped unless the trap's
                        // faction is None.
                        if (creature.Faction != Faction || Faction == Faction.None)
                        {
                            if(creature.Faction != Faction.Player)
                            {
                                ClientManager.Instance.RpcAddPoison(creature.gameObject, damage*damageMultipleToEnemy, tickDuraction * 2);

                            }
                            else
                            {
                                ClientManager.Instance.RpcAddPoison(creature.gameObject, damage, tickDuraction * 2);
                            }
                        }
                        
                    }
                }
            }
        }
    }

    public override void OnTriggerEnter2DInside(Collider2D other)
    {

    }
}
