/*
 * Generic behavior-tree action that plays the named Spine animation once on track 0 and adds up
 * frame time until the animation's duration has passed, then succeeds. If endWithIdle is set,
 * OnEnd returns the creature to idle.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.Math;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityCharacterController;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class SpineAnimation : CreatureAction
    {
        public string animationName;
        public bool endWithIdle = true;

        SkeletonAnimation spine;
        float duration;
        float timer;

        public override void OnStart()
        {
            base.OnStart();
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            spine.state.SetAnimation(0, animationName, false);
            // Read back from the current entry on track 0, which SetAnimation has just replaced.
            duration = spine.state.GetCurrent(0).Animation.Duration;
            timer = 0f;
        }

        public override TaskStatus OnUpdate()
        {
            timer += Time.deltaTime;
            // The comparison is strictly greater, so even a zero-length animation needs one tick
            // with positive delta time before it finishes.
            if (timer > duration)
            {
                isFinished = true;
            }
            if (isFinished)
                return TaskStatus.Success;
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            if (endWithIdle)
            {
                creature.Idle();
            }
        }
    }

}
