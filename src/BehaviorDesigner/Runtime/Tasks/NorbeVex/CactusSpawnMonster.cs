/*
 * Boss action that plays the non-looping hit_ground Spine animation from a coroutine and reports
 * Running until its duration passes, then Success. The coroutine handle is kept so OnEnd can pass
 * it to the owner's StopCoroutine. OnEnd idles the boss either way.
 */
using UnityEngine;
using UnityEngine.AI;
using Spine.Unity;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class CactusSpawnMonster : CreatureAction
    {
        SkeletonAnimation spine = null;
        BossObject boss = null;
        Coroutine spawnRoutine = null;

        public override void OnStart()
        {
            base.OnStart();

            if (boss == null)
                boss = creature as BossObject;

            if (spine == null)
                spine = Owner.GetComponent<SkeletonAnimation>();

            spawnRoutine = StartCoroutine(SpawnMonster());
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
            if (spawnRoutine != null)
            {
                Owner.StopCoroutine(spawnRoutine);
                // Clearing the handle means a later OnEnd with no new OnStart skips the stop call.
                spawnRoutine = null;
            }
            boss.Idle();
        }

        System.Collections.IEnumerator SpawnMonster()
        {
            // The track's duration sets the wait for one play of the clip.
            var track = spine.state.SetAnimation(0, "hit_ground", false);
            yield return new WaitForSeconds(track.Animation.Duration);
            isFinished = true;
        }
    }
}
