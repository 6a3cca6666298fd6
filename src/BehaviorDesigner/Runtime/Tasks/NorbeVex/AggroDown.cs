/*
 * Action that waits a random time and then clears the creature's target. OnStart picks the wait,
 * and OnUpdate adds frame time until it passes.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("仇恨随时间降低")]
    public class AggroDown : CreatureAction
    {
        public float minDuration = 3;
        public float maxDuration = 5;

        float duration;
        float timer;

        public override void OnStart()
        {
            base.OnStart();
            timer = 0;
            // Float Random.Range can return either bound, so the defaults give 3 to 5 seconds
            // inclusive.
            duration = Random.Range(minDuration, maxDuration);
        }

        public override TaskStatus OnUpdate()
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                isFinished = true;
                creature.target = null;
            }

            if (isFinished)
                return TaskStatus.Success;
            else
                return TaskStatus.Running;
        }
    }
}
