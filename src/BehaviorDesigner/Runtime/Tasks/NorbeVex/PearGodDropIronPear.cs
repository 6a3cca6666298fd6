/*
 * Instant behavior-tree action that returns Success on its first update. If a target exists, it
 * first drops an iron pear aimed at the center of the CreatureObject that owns the target.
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
    public class PearGodDropIronPear : CreatureAction
    {
        BossPearGodObject boss;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
            {
                boss = creature as BossPearGodObject;
            }

            // With no target the drop is skipped, but OnUpdate still returns Success.
            if (NoTarget)
            {
                return;
            }

            // GetComponentInParent searches upward from the target transform, so the target can be
            // a child object of the creature.
            Vector3 to = boss.target.GetComponentInParent<CreatureObject>().Center.position ;

            boss.DropIronPear(to);
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            
        }
    }

}
