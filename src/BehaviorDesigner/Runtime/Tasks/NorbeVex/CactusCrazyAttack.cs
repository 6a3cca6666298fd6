/*
 * Boss action that plays the non-looping attack_crazy Spine animation on the owner's
 * SkeletonAnimation through a coroutine. It reports Running until the animation's duration has
 * passed, then Success. When the task ends, the boss returns to idle.
 */
using UnityEngine;
using UnityEngine.AI;
using Spine.Unity;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class CactusCrazyAttack : CreatureAction
    {
        SkeletonAnimation spine = null;
        BossObject boss = null;

        public override void OnStart()
        {
            base.OnStart();

            if (boss == null)
                boss = creature as BossObject;

            if (spine == null)
                spine = Owner.GetComponent<SkeletonAnimation>();

            StartCoroutine(AttackCrazy());
        }
        public override TaskStatus OnUpdate()
        {
            if (isFinished)
                return TaskStatus.Success;
            else
                return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            // This runs however the task ends, including an interruption before the animation
            // completes.
            boss.Idle();
        }

        System.Collections.IEnumerator AttackCrazy()
        {
            var track = spine.state.SetAnimation(0, "attack_crazy", false);
            // The wait covers exactly one play of the clip.
            yield return new WaitForSeconds(track.Animation.Duration);
            isFinished = true;
        }
    }
}
