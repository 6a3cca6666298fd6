/*
 * Pet action that finds the nearest ranged bullet within the creature's alert radius on the
 * "Damage" layer. It predicts where that bullet will be when the pet reaches it and dashes toward
 * that point while looping "surround". The move's completion callback marks the task finished;
 * with no bullet found the task finishes at once.
 */
using Pathfinding;
using System;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    [TaskDescription("往最近的子弹冲刺移动")]
    public class DashBullet : CreatureAction
    {
        public float speed = 8;
        protected SkeletonAnimation spine;
        public Faction faction;
        public float duration = 1;
        public override void OnStart()
        {
            base.OnStart();
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            var cols = Physics2D.OverlapCircleAll(transform.position, creature.alertDistance, LayerMask.GetMask("Damage"));
            var distanceMin = Mathf.Infinity;
            Bullet target = null;
            foreach (var col in cols)
            {
                var bullet = col.GetComponent<Bullet>();
                if (bullet != null)
                {
                    // Bullets of the pet's own faction are skipped, except when that faction is
                    // Player, in which case player bullets remain candidates.
                    if (bullet.Faction == faction && faction != Faction.Player)
                    {
                        continue;
                    }
                    if (bullet.category != DamageCategory.Range)
                    {
                        continue;
                    }
                    // Squared distance is enough to pick the nearest and avoids a square root.
                    float dis = Vector2.SqrMagnitude((Vector2)(bullet.transform.position - transform.position));
                   
                    if (dis < distanceMin)
                    {
                        distanceMin = dis;
                        target = bullet;
                    }
                }
            }

            if (target != null)
            {
                // Lead time is the pet's distance to the bullet divided by the pet's speed. For
                // example, 4 units at speed 8 gives 0.5 s, and the bullet is advanced along its
                // right vector by its own speed times 0.5.
                var time = (target.transform.position - transform.position).magnitude / speed;
                // Only the direction to the predicted point is kept; Move receives it scaled by
                // speed for the given duration.
                var targetPos = (Vector2)(target.speed * target.transform.right  * time + target.transform.position - transform.position).normalized;
                spine.state.SetAnimation(0, "surround",true);
                creature.FlipX(targetPos);
                creature.Move(targetPos * speed,duration, MoveFinished);
            }
            else
            {
                isFinished = true;
            }
        }

        public override TaskStatus OnUpdate()
        {
            return isFinished ? TaskStatus.Success : TaskStatus.Running;
        }

        void MoveFinished()
        {
            isFinished = true;
        }
    }
}
