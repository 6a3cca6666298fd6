/*
 * Boss dive action: a coroutine started by name plays dive_into_sand, puts the boss into weak
 * status one second in, and finishes when the clip ends. OnEnd stops that coroutine by name and
 * enters weak status again, so the boss is weak even if the dive is cut off before the first
 * second. OnEnd then leaves the looping dive_idle animation playing.
 */
using UnityEngine;
using UnityEngine.AI;
using Spine.Unity;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class CactusDive : CreatureAction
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

            StartCoroutine("Dive");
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
            StopCoroutine("Dive");
            boss.EnterWeakStatus();
            spine.state.SetAnimation(0, "dive_idle", true);
        }

        System.Collections.IEnumerator Dive()
        {
            var track = spine.state.SetAnimation(0, "dive_into_sand", false);
            yield return new WaitForSeconds(1f);
            boss.EnterWeakStatus();

            // This waits out the rest of the clip. For example, a 2.5-second clip waits 1.5 more
            // seconds here.
            yield return new WaitForSeconds(track.Animation.Duration - 1);
            isFinished = true;
        }

    }
}
