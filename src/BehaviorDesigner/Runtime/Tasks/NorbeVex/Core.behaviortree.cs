/*
 * Conditional that succeeds when the owner is within a configured distance of the creature's
 * target. The distance can optionally be shrunk by a random amount chosen once per task start.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("检查范围距离是否与条件相同")]
    public class IsInRange : CreatureConditional
    {
        public SharedFloat range;
        public bool isRandomRange;
        public float randomMin;
        public float randomMax;
        private float finalRange;

        public override void OnStart()
        {
            base.OnStart();
            if (isRandomRange)
            {
                // The float Random.Range returns a value between randomMin and randomMax, so range
                // 5 with min 1 and max 2 gives a threshold between 3 and 4.
                finalRange = range.Value - UnityEngine.Random.Range(randomMin, randomMax);
            }
            else
            {
                finalRange = range.Value;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (creature.target == null)
            {
                return TaskStatus.Failure;
            }

            var isConditions = false;
            // The check passes while distance minus threshold is below 0.1, so being up to 0.1
            // units beyond the threshold still succeeds.
            var distance = Vector3.Distance(creature.target.position, Owner.transform.position) - finalRange;
            if (distance < 0.1f)
            {
                isConditions = true;
            }

            return isConditions ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
