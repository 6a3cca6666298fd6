/*
 * Boss action for rising out of the sand: a coroutine started by name plays float_from_sand
 * through the boss, leaves weak status one second in, and finishes when the clip ends. OnEnd stops
 * the coroutine and exits weak status again, so an early interruption still leaves that status. It
 * then returns the boss to idle.
 */
using UnityEngine;
using UnityEngine.AI;
using Spine.Unity;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class CactusFloatFromSand : CreatureAction
    {
        BossObject boss = null;

        public override void OnStart()
        {
            base.OnStart();

            if (boss == null)
                boss = creature as BossObject;

            StartCoroutine("FloatFromSand");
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
            StopCoroutine("FloatFromSand");
            boss.ExitWeakStatus();
            boss.Idle();
        }

        System.Collections.IEnumerator FloatFromSand()
        {
            var track = boss.PlayAnimation(0, "float_from_sand", false);
            yield return new WaitForSeconds(1f);
            boss.ExitWeakStatus();

            // This waits out the rest of the clip after the first second.
            yield return new WaitForSeconds(track.Animation.Duration - 1);
            isFinished = true;
        }

    }
}
