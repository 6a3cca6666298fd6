/*
 * Behavior-tree action for a leap. It queues jump, fall_down and fall_on_the_ground on track 0 all
 * at once and attaches work to each entry's Complete event. When jump completes, it disables the
 * boss's collider against the player and moves the boss to the landing point. When fall_down
 * completes, it calls CreateAroundAOE and SummonMinion. When the last animation completes, the
 * task succeeds. OnEnd re-enables that collider, idles the creature if it is alive and writes the
 * time into skillCD.
 */
using UnityEngine;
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
    public class TowserJump : CreatureAction
    {
        public SharedFloat skillCD;

        SkeletonAnimation spine;
        BossTowserObject towser;

        public override void OnStart()
        {
            base.OnStart();
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            if (towser == null)
            {
                towser =  Owner.GetComponent<BossTowserObject>();
            }
            TrackEntry trackEntry = spine.state.SetAnimation(0, "jump", false);
            // The landing point is fixed at start: the target's position, or the boss's own
            // position when there is no target.
            var pos = creature.target != null ? creature.target.position : creature.transform.position;
            trackEntry.Complete += (a) =>
            {
                towser.EnableAgainstPlayerCollider(false);
                transform.position = pos;
            };
            spine.state.AddAnimation(0, "fall_down", false, 0).Complete += (a) =>
            {
                towser.CreateAroundAOE();
                towser.SummonMinion();
            };
            spine.state.AddAnimation(0, "fall_on_the_ground", false, 0).Complete += (a) =>
            {
                isFinished = true;
            };
        }

        public override TaskStatus OnUpdate()
        {
            if (isFinished)
                return TaskStatus.Success;
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            if (creature.isAlive)
            {
                creature.Idle();
            }
            towser.EnableAgainstPlayerCollider(true);
            skillCD.Value = Time.time;
        }
    }
}
