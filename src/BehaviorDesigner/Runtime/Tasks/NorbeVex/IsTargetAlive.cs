/*
 * Conditional that validates the creature's current target and clears it whenever the check fails.
 * The target must be active in the hierarchy, belong to a CreatureObject, be alive, and be
 * hurtable unless it is of the Player faction.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("检查目标是否活着")]
    public class IsTargetAlive : CreatureConditional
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

            var co = creature.target.GetComponentInParent<CreatureObject>();
            if (co == null)
            {
                creature.target = null;
                return TaskStatus.Failure;
            }

            // A Player-faction target flagged CanNotBeHurt is still kept as valid.
            if (!co.isAlive || (co.CanNotBeHurt && co.Faction != Faction.Player))
            {
                creature.target = null;
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
