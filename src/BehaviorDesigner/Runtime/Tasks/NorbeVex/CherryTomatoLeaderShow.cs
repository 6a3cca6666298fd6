/*
 * Action that plays the "show" animation once and queues "hide" to follow it on Spine track 0. It
 * then keeps running until the summed length of both clips has elapsed, and reports success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;
using  AnimationState = Spine.AnimationState;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    [TaskDescription("小番茄出现")]
    public class CherryTomatoLeaderShow : CreatureAction
    {
        private SkeletonAnimation spine;
        private float duration;
        private float timer;
        public override void OnStart()
        {
            base.OnStart();

            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }

            timer = 0;
            // SetAnimation replaces whatever track 0 was playing, and AddAnimation queues "hide"
            // after "show". Clips of 0.8 s and 0.5 s, for example, give a 1.3 s wait before
            // success.
            duration = spine.state.SetAnimation(0, "show", false).Animation.Duration;
            duration += spine.state.AddAnimation(0, "hide", false, 0).Animation.Duration;
            
        }

        public override TaskStatus OnUpdate()
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                isFinished = true;   
            }
            return isFinished ? TaskStatus.Success : TaskStatus.Running;
        }
    }
}
