/*
 * Behavior-tree action that lets the boss recover from weak status. If CanHealWeak is true when
 * checked, it plays pg_reborn once and succeeds after the animation's duration. Otherwise it
 * returns Failure straight away. Weak status ends when the animation fires its PG_reborn event,
 * not when the animation starts or finishes.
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
    public class TowserExitWeak : CreatureAction
    {
        SkeletonAnimation spine;
        BossTowserObject boss;
        bool isHealing;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
            {
                boss = creature as BossTowserObject;
            }
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            isHealing = false;
            boss.Idle();
        }

        public override TaskStatus OnUpdate()
        {
            if (isFinished)
                return TaskStatus.Success;
            // While the coroutine is running, isHealing stops OnUpdate from starting it again.
            if (isHealing)
                return TaskStatus.Running;
            if (boss.CanHealWeak)
            {
                task = creature.StartCoroutine(WeakStatus());
                return TaskStatus.Running;
            }
            return TaskStatus.Failure;
        }

        IEnumerator WeakStatus()
        {
            isHealing = true;
            TrackEntry trackEntry = spine.state.SetAnimation(0, "pg_reborn", false);
            // The handler is attached to this entry only, so events from other animations never
            // end weak status.
            trackEntry.Event += (a, b) =>
            {
                if (b.Data.Name == "PG_reborn")
                {
                    boss.ExitWeakStatus();
                }
            };
            yield return new WaitForSeconds(trackEntry.Animation.Duration);
            isFinished = true;
        }
    }

}
