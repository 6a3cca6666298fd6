/*
 * Behavior-tree action that plays jump and then attack_handcut, each once, waiting out each
 * animation's full duration in a coroutine before returning Success. OnEnd writes Time.time into
 * skillCD.
 */
using UnityEngine;
using System.Collections;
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
    public class SpiderJump : CreatureAction
    {
        public SharedFloat skillCD;

        SkeletonAnimation spine;

        public override void OnStart()
        {
            base.OnStart();
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            task = creature.StartCoroutine(JumpAndBite());
        }

        public override TaskStatus OnUpdate()
        {
            if (isFinished)
                return TaskStatus.Success;
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            skillCD.Value = Time.time;
        }

        IEnumerator JumpAndBite()
        {
            // The duration comes from the track entry that SetAnimation returns, so the wait
            // matches the length of this animation.
            float duration = spine.state.SetAnimation(0, "jump", false).Animation.Duration;
            yield return new WaitForSeconds(duration);
            TrackEntry track = spine.state.SetAnimation(0, "attack_handcut", false);
            yield return new WaitForSeconds(track.Animation.Duration);
            isFinished = true;
        }

      
    }
}
