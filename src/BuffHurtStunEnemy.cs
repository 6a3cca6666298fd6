/*
 * Each time the target is hurt, adds a BuffStun(1, 0) to every creature found on the Enemy layer
 * within radius 3 and spawns a stun effect at the target.
 */
using Mirror;
using UnityEngine;

public class BuffHurtStunEnemy : ResidentBuff
{
    public override void OnHurt(DamageInfo dmgInfo)
    {
        base.OnHurt(dmgInfo);
        // NameToLayer returns a layer index; shifting 1 by it gives the bit mask OverlapCircleAll
        // expects.
        var myLayerMask = 1 << LayerMask.NameToLayer("Enemy");
        foreach (var collider in Physics2D.OverlapCircleAll(target.transform.position, 3, myLayerMask))
        {
            // Looked up in parents, since the collider may sit on a child object; colliders
            // without a creature are skipped.
            var cd = collider.GetComponentInParent<CreatureObject>();
            if (cd == null)
            {
                continue;
            }
            // A creature with several colliders in range receives one stun per collider.
            var stun = new BuffStun(1, 0);
            cd.AddBuff(stun);
        }
        PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXStunEnemy).transform.position = target.transform.position;
    }
}
