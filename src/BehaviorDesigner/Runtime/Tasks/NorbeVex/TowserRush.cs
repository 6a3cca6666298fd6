/*
 * Behavior-tree action for a charge. It faces the target, fixes the unit direction from the boss's
 * center to the target, shows an attack warning along it and plays dash_ready. When that
 * completes, it loops dash and tweens the rigidbody 40 units along that direction over one second.
 * Hitting a BreakableObject breaks it and the charge carries on. Any other collision kills the
 * tween and plays dash_on_wall, and the task finishes when that animation completes. The task also
 * finishes when the tween completes. OnEnd idles the creature if it is alive and writes the time
 * into skillCD.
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
    public class TowserRush : CreatureAction
    {
        public SharedFloat skillCD;

        SkeletonAnimation spine;
        Vector2 direction;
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
            creature.FlipX(creature.target.position - creature.Center.position);
            // Normalized, so the 40-unit distance in Rush is exact. For example, a target offset
            // of (3, 4) from the center gives (0.6, 0.8), which is a move of (24, 32) from the
            // transform's position.
            direction = (creature.target.position - creature.Center.position).normalized;
            var track = spine.state.SetAnimation(0, "dash_ready", false);
            GlobalFunction.GetAttackWarningL(creature.Center.position, Quaternion.FromToRotation(Vector3.right, direction));
            track.Complete += (a) =>
            {
                spine.state.SetAnimation(0, "dash", true);
                Rush(direction);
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
            skillCD.Value = Time.time;
        }

        public override void OnCollisionEnter2D(Collision2D collision)
        {
            BreakableObject bo = collision.gameObject.GetComponentInParent<BreakableObject>();
            if (bo != null)
            {
                // Returning here leaves the tween running, so the boss charges straight through
                // breakable objects.
                bo.Breaking(direction);
                return;
            }
            if (!isFinished && rush != null)
            {
                rush.Kill(false);
            }
            
            spine.state.SetAnimation(0, "dash_on_wall", false).Complete += (a) =>
            {
                isFinished = true;
            };

        }

        void Rush(Vector2 targetDirection)
        {
            Vector2 to = (Vector2)transform.position + targetDirection * 40f;
            rush = creature.body2D.DOMove(to, 1f).OnComplete(() =>
            {
                isFinished = true;
            });
            creature.FlipX((Vector2)targetDirection);
        }

      

   
    }

}
