/*
 * Behavior-tree action that runs a turn-back sequence when the boss allows it. The sequence waits
 * for the boss's child part to report its turn back, re-enables the main body, plays
 * ballStyleAttackBack for its full length, and then puts the boss into weak status. OnStart resets
 * the per-run flags and idles the boss. OnUpdate starts the coroutine at most once per run, using
 * isTurning as the guard, and returns Success straight away when CanTurnBack is false. OnEnd
 * restores hurtability under the same key that was used to remove it, and if the coroutine is
 * still held, stops it and enters weak status.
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
    public class DrameLinTurnBack : CreatureAction
    {
        SkeletonAnimation spine;
        BossDrameLinObject boss;
        /// <summary>
        /// Set as the coroutine's first step. StartCoroutine runs synchronously up to the first
        /// yield, so this is already true when OnUpdate returns Running, and later ticks never
        /// start a second coroutine.
        /// </summary>
        private bool isTurning;
        /// <summary>
        /// Handle kept so that OnEnd can stop a sequence that has not finished.
        /// </summary>
        private Coroutine coroutine;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
            {
                // Cached across runs of the task. The as-cast gives null if the creature is not a
                // BossDrameLinObject.
                boss = creature as BossDrameLinObject;
            }
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            isTurning = false;
            coroutine = null;
            boss.Idle();
        }

        public override TaskStatus OnUpdate()
        {
            if (isFinished)
                return TaskStatus.Success;
            if (isTurning)
                return TaskStatus.Running;
            if (boss.CanTurnBack)
            {
                coroutine = creature.StartCoroutine(TurnBackCoroutine());
                return TaskStatus.Running;
            }
            return TaskStatus.Success;
        }

        IEnumerator TurnBackCoroutine()
        {
            isTurning = true;
            boss.SetCanNotBeHurt("MrGrapeTurnBack");
            bool isChildTurnBack = false;
            boss.ChildTurnBack(() =>
            {
                isChildTurnBack = true;
            });
            while (isChildTurnBack == false)
            {
                yield return 0;
            }
            boss.RpcEnableMainBody(true);
            TrackEntry trackEntry = boss.PlayAnimation(0, "ballStyleAttackBack", false, true, true);
            yield return new WaitForSeconds(trackEntry.Animation.Duration);
            boss.EnterWeakStatus();

            isFinished = true;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            boss.SetCanBeHurt("MrGrapeTurnBack");
            if (coroutine != null)
            {
                creature.StopCoroutine(coroutine);
                boss.EnterWeakStatus();
                coroutine = null;
            }
        }
    }
}
