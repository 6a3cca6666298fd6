/*
 * Behavior-tree action that puts the boss into weak status for a fixed sequence. It plays
 * posion_spurt once, loops coma for five seconds, then plays wake_up and get_core_back, waiting
 * out each one's duration before the task succeeds. OnEnd exits weak status and idles the boss,
 * but only while the boss is alive. Because OnEnd also runs when the task is aborted, a living
 * boss does not stay in weak status.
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
    public class SpiderWeak : CreatureAction
    {
        SkeletonAnimation spine;
        BossObject boss;
        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
            {
                boss = creature as BossObject;
            }
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            // Weak status is entered before the coroutine starts, so it is already active on the
            // first frame of the sequence.
            boss.EnterWeakStatus();
            task = creature.StartCoroutine(WeakStatus());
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
            if (boss.isAlive)
            {
                boss.ExitWeakStatus();
                boss.Idle();
            }
        }

        IEnumerator WeakStatus()
        {
            TrackEntry trackEntry = spine.state.SetAnimation(0, "posion_spurt", false);
            yield return new WaitForSeconds(trackEntry.Animation.Duration);
            spine.state.SetAnimation(0, "coma", true);
            yield return new WaitForSeconds(5f);
            var track = spine.state.SetAnimation(0, "wake_up", false);
            yield return new WaitForSeconds(track.Animation.Duration);
            var track1 = spine.state.SetAnimation(0, "get_core_back", false);
            yield return new WaitForSeconds(track1.Animation.Duration);
            isFinished = true;
        }
    }
}
