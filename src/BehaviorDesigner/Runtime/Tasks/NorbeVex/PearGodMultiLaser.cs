/*
 * Behavior-tree action that fires ten lasers in two mirrored fans of five around the target
 * direction, after turning that direction by a random offset of up to 30 degrees either way. The
 * fan at +55 to +95 degrees gets negative endZ values, and the fan at -55 to -95 degrees gets the
 * matching positive ones. Each 10-degree step adds 10 to the magnitude. The task completes through
 * LaserEnd, which only the first beam receives as its callback. OnEnd stops all lasers.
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
    public class PearGodMultiLaser : CreatureAction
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

            Quaternion dir = Quaternion.FromToRotation(Vector3.right, boss.target.position - boss.attackPoint.position);
            dir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-30f, 30f)) * dir;
            float warningTime = 0.8f;
            // Base endZ magnitude. For example, the 75-degree beam gets -(16 + 20) = -36, and its
            // mirror at -75 degrees gets +36.
            float deltaZ = 16f;
            float speed = 2.4f;
            // All ten beams share startZ 0, a 0.8-second warning and speed 2.4. They differ only
            // in angle and endZ.
            boss.EmitLaser(Quaternion.Euler(0, 0, 55) * dir, warningTime, 0, -deltaZ, speed, LaserEnd, true);
            boss.EmitLaser(Quaternion.Euler(0, 0, 65) * dir, warningTime, 0, -(deltaZ + 10), speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, 75) * dir, warningTime, 0, -(deltaZ + 20), speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, 85) * dir, warningTime, 0, -(deltaZ + 30), speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, 95) * dir, warningTime, 0, -(deltaZ + 40), speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, -55) * dir, warningTime, 0, (deltaZ), speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, -65) * dir, warningTime, 0, (deltaZ + 10), speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, -75) * dir, warningTime, 0, (deltaZ + 20), speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, -85) * dir, warningTime, 0, (deltaZ + 30), speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, -95) * dir, warningTime, 0, (deltaZ + 40), speed);
        }

        /// <summary>
        /// Callback for the first beam. Once it runs, the next OnUpdate returns Success.
        /// </summary>
        void LaserEnd()
        {
            isFinished = true;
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
