/*
 * Behavior-tree action for a dash attack. After turning to face the target, it plays angry once,
 * then loops dash while a DOTween move pushes the rigidbody toward the target's position over 0.8
 * seconds. The dash ends when the tween completes or on any 2D collision. Either way it reaches
 * RushEnd, which plays attack_bit and finishes the task when that animation completes. OnEnd idles
 * the creature if it is alive, kills any running tween and writes the current time into skillCD.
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
using DG.Tweening;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class SpiderDash : CreatureAction
    {
        public SharedFloat skillCD;

        SkeletonAnimation spine;
        /// <summary>
        /// Holds the active move tween and is null when no dash is in progress. Tween completion
        /// and a collision both check it to decide whether a kill is needed.
        /// </summary>
        Tweener rush = null;

        public override void OnStart()
        {
            base.OnStart();
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            if (creature.target == null)
            {
                isFinished = true;
                return;
            }
            creature.FlipX(creature.target.position - transform.position);
            spine.state.SetAnimation(0, "angry", false).Complete += (a) =>
            {
                spine.state.SetAnimation(0, "dash", true);
                Dash();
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
            if (rush != null)
                rush.Kill(false);
            skillCD.Value = Time.time;
        }

        public override void OnCollisionEnter2D(Collision2D collision)
        {
            RushEnd();
        }


        void Dash()
        {
            if (creature.target == null)
            {
                isFinished = true;
                return;
            }
            // The destination is captured once, so the dash goes to where the target stood when
            // the dash began, not where it moves afterward.
            Vector3 to = creature.target.position;
            rush = creature.body2D.DOMove(to, 0.8f).OnComplete(() =>
            {
                rush = null;
                RushEnd();
            });
            creature.FlipX(to - transform.position);
        }

        void RushEnd()
        {
            if (!isFinished && rush != null)
            {
                rush.Kill(false);
                rush = null;
            }
            spine.state.SetAnimation(0, "attack_bit", false).Complete += (a) =>
            {
                isFinished = true;
            };
        }

      

   
    }

}
