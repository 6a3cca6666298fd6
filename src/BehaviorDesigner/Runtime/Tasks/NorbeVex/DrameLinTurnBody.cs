/*
 * Behavior-tree action for a weak-status sequence. OnStart idles the boss and starts a coroutine
 * that loops ballStyleAttackReady for two seconds and plays bridge once for its duration. It then
 * takes a large smoke effect from the pool, places it at the boss's center, exits weak status and
 * idles again. OnUpdate returns Running until the coroutine sets isFinished.
 */
using UnityEngine;
using System.Collections;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.Math;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityCharacterController;
using System;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class DrameLinTurnBody : CreatureAction
    {
        SkeletonAnimation spine;
        BossDrameLinObject boss;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
            {
                boss = creature as BossDrameLinObject;
            }
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            boss.Idle();
            // Stored in the inherited task field. The coroutine runs on the creature's
            // MonoBehaviour, so it advances on its own timing rather than on this task's ticks.
            task = creature.StartCoroutine(WeakStatus());
        }

        public override TaskStatus OnUpdate()
        {
            if (isFinished)
                return TaskStatus.Success;
            return TaskStatus.Running;
        }

        IEnumerator WeakStatus()
        {
            spine.state.SetAnimation(0, "ballStyleAttackReady", true);
            yield return new WaitForSeconds(2f);
            var trackEntry = spine.state.SetAnimation(0, "bridge", false);
            yield return new WaitForSeconds(trackEntry.Animation.Duration);
            PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeXL).transform.position = boss.Center.position;
            boss.ExitWeakStatus();
            boss.Idle();
            isFinished = true;
        }
    }
}
