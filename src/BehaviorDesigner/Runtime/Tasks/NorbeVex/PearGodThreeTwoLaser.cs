/*
 * Behavior-tree action that fires two laser volleys. The first volley is three beams at the target
 * direction and at plus and minus 30 degrees, each with a 0.8-second warning. When the middle
 * beam's callback runs, a second volley of four beams is aimed again at the target's current
 * position, using warningDuration and angles of 0, plus and minus 30, and -60 degrees. That
 * volley's 0-degree beam ends the task. If the target is lost between volleys, the task finishes
 * without a second volley. OnEnd stops all lasers.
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
using DG.Tweening;
using Vector3 = UnityEngine.Vector3;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class PearGodThreeTwoLaser : CreatureAction
    {
        BossPearGodObject boss;
        float warningDuration = 1.2f;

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
            Quaternion dir = Quaternion.FromToRotation(Vector3.right, boss.target.position - boss.attackPoint.position);
            boss.EmitLaser(Quaternion.Euler(0, 0, 30) * dir, 0.8f, 0.5f, 0f, 0f, null, false, 1000);
            boss.EmitLaser(Quaternion.Euler(0, 0, -30) * dir, 0.8f, 0.5f, 0f, 0f, null, false, 1000);
            // The callback reads the target's position again instead of reusing the first aim, so
            // the second volley follows a target that has moved.
            boss.EmitLaser(dir, 0.8f, 0.5f, 0f, 0f, () =>
            {
                if (boss.target == null)
                {
                    isFinished = true;
                    return;
                }
                dir = Quaternion.FromToRotation(Vector3.right, boss.target.position - boss.attackPoint.position);
                TwoLaser(dir);
            }, true, 1000);
        }

        void TwoLaser(Quaternion rotation)
        {
            // Euler(0, 0, 0) leaves the rotation unchanged, so this beam points straight at the
            // target.
            boss.EmitLaser(Quaternion.Euler(0, 0, 0) * rotation, warningDuration, 0.5f, 0f, 0f, () =>
            {
                isFinished = true;
            }, true, 1000);
            boss.EmitLaser(Quaternion.Euler(0, 0, -30) * rotation, warningDuration, 0.5f, 0f, 0f, null, false, 1000);
            boss.EmitLaser(Quaternion.Euler(0, 0, 30) * rotation, warningDuration, 0.5f, 0f, 0f, null, false, 1000);
            boss.EmitLaser(Quaternion.Euler(0, 0, -60) * rotation, warningDuration, 0.5f, 0f, 0f, null, false, 1000);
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
