/*
 * Conditional that succeeds when the creature's target is within its besiegeRange of the owner,
 * with 0.1 units of slack, and fails when there is no target.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    [TaskDescription("检查是否进入围攻距离")]
    public class IsBesiege_Pet : CreatureConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (creature.target == null)
            {
                return TaskStatus.Failure;
            }

            var isConditions = false;

            var distance = Vector3.Distance(creature.target.position, Owner.transform.position);
            
            // With besiegeRange 3, a distance of 3.05 passes and 3.2 fails.
            if (distance - creature.besiegeRange < 0.1f)
            {
                isConditions = true;
            }

            return isConditions ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
