/*
 * Behavior-tree action that fires four lasers at right angles to each other from the boss's attack
 * point. They are arranged around the target direction plus random jitter. The task finishes when
 * the first laser's completion callback runs, or at once if there is no target. OnEnd stops the
 * boss's lasers whether or not they completed.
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

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class PearGodFourLaser : CreatureAction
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
            // Rotation that carries +X onto the line from the attack point to the target. The next
            // line turns it by a random offset between -15 and 15 degrees around Z.
            Quaternion dir = Quaternion.FromToRotation(Vector3.right, boss.target.position - boss.attackPoint.position);
            dir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-15f, 15f)) * dir;
            float warningTime = 1.2f;
            // One endZ value, 45 or -45 with even odds, is shared by all four beams.
            float endZ = Random.Range(0f, 1f) > 0.5f ? 45 : -45;
            float speed = 3.5f;
            float startZ = 1f;
            // Only this first call passes a completion callback, so the task's end depends on this
            // beam alone.
            boss.EmitLaser(dir, warningTime, startZ, endZ, speed, () =>
            {
                isFinished = true;
            }, true);
            boss.EmitLaser(Quaternion.Euler(0, 0, 90) * dir, warningTime, startZ, endZ, speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, 180) * dir, warningTime, startZ, endZ, speed);
            boss.EmitLaser(Quaternion.Euler(0, 0, 270) * dir, warningTime, startZ, endZ, speed);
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
