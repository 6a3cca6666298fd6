/*
 * Behavior-tree action that asks the boss for a single laser that follows the target. It returns
 * Running until the boss's completion callback sets isFinished, and finishes at once if there is
 * no target. OnEnd stops any laser that is still active.
 */
using UnityEngine;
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
    public class PearGodOneLaser : CreatureAction
    {
        BossPearGodObject boss;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
            {
                boss = creature as BossPearGodObject;
            }

            if (boss.target == null)
            {
                isFinished = true;
                return;
            }

            // The values 5 and 20 are passed through unchanged. Their meaning is set inside
            // EmitFollowLaser.
            boss.EmitFollowLaser(5, 20, () =>
            {
                isFinished = true;
            });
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
            boss.StopLaser();
        }
    }

}
