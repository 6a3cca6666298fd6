/*
 * Conditional that succeeds when the target's y coordinate is within 0.5 units of the owner's,
 * ignoring x entirely, and fails when there is no target.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("是否同一个水平线")]
    public class IsSameHorizon : CreatureConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (creature.target == null)
            {
                return TaskStatus.Failure;
            }

            var isConditions = false;
            // For example, a target at y 2.3 and an owner at 2.0 give 0.3, which passes.
            var h = Mathf.Abs(creature.target.position.y - transform.position.y);
            if (h < 0.5f)
            {
                isConditions = true;
            } 

            return isConditions ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
