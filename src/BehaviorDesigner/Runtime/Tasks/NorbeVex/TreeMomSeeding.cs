/*
 * Behavior-tree action that asks the boss to spawn a seed boy and sets isFinished from the
 * completion callback passed to SpawnSeedBoy. How the task reports its status is inherited from
 * CreatureAction.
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
    public class TreeMomSeeding : CreatureAction
    {
        BossTreeMomObject boss;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
            {
                // The cast result is cached for later runs of the task.
                boss = creature as BossTreeMomObject;
            }
            boss.SpawnSeedBoy(() =>
            {
                isFinished = true;
            });
        }
    }

}
