/*
 * Pet variant of the target check. The target must be active, have an IPetAttackable in its
 * parents, be hurtable, and not belong to the Player faction; every failing case clears
 * creature.target before returning failure.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    [TaskDescription("检查目标是否活着")]
    public class IsTargetAlive_Pet : CreatureConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (creature.target == null)
            {
                return TaskStatus.Failure;
            }

            if (!creature.target.gameObject.activeInHierarchy)
            {
                creature.target = null;
                return TaskStatus.Failure;
            }

            var co = creature.target.GetComponentInParent<IPetAttackable>();
            if (co == null)
            {
                creature.target = null;
                return TaskStatus.Failure;
            }

            // Unlike IsTargetAlive, Player-faction targets are always rejected here.
            if (!co.CanHurt || co.Faction == Faction.Player)
            {
                creature.target = null;
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
