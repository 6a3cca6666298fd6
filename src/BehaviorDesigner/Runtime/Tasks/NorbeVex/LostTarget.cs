/*
 * Action that clears the creature's target and succeeds at once, so target checks fail until a
 * target is reassigned.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("丢失目标")]
    public class LostTarget : CreatureAction
    {
        public override TaskStatus OnUpdate()
        {
            creature.target = null;
            return TaskStatus.Success;
        }
    }
}
