/*
 * Steering action that moves the creature to a point beside its target. OnStart sets an offset of
 * besiegeRange on the creature's side of the target, turned by a random angle. OnUpdate seeks to
 * the target's current position plus that offset, so the point follows the target. The task
 * succeeds on arrival, or after duration seconds when isLimitedDuration is set. It fails with no
 * target or when the creature cannot move.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("往目标移动")]
    public class Besiege : CreatureAction
    {
        public float duration = 3;          // 持续时间
        public bool isLimitedDuration = false;

        float timer = 0;
        Vector3 offest;

        public override void OnStart()
        {
            base.OnStart();

            if (NoTarget)
                return;

            timer = 0;

            // Integer Range excludes its maximum, so the angle runs from -70 to 69 degrees.
            var angle = UnityEngine.Random.Range(-70, 70);
            var direction = (Owner.transform.position - creature.target.position).normalized;
            
            offest = Quaternion.Euler(0, 0, angle) * direction * creature.besiegeRange;
        }

        public override TaskStatus OnUpdate()
        {
            if (NoTarget || creature.CanNotMove)
                return TaskStatus.Failure;

            timer += Time.deltaTime;
            if (isLimitedDuration && timer > duration) {
                isFinished = true;
            }

            if (!isFinished)
                creature.SeekTo(creature.target.position + offest, () => {
                    isFinished = true;
                }, false);

            if (isFinished)
                return TaskStatus.Success;
            else
                return TaskStatus.Running;
        }
    }
}
