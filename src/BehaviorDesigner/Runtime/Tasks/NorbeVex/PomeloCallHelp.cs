/*
 * Makes the creature raise an alarm toward the shared target. It faces the target, queues alarm
 * then call on track 0, and times the task by the two clip lengths added together. When the call
 * clip fires sound_whistle, an alert wave is spawned at the creature. Each creature within twice
 * alertDistance on the owner's own layer that has no target then gets SendAlert and its own wave.
 * OnUpdate succeeds once the timer passes the combined duration.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Custom")]
    public class PomeloCallHelp : CreatureAction
    {
        /// <summary>
        /// Must hold a transform at start, since its position is read directly to face the
        /// creature.
        /// </summary>
        public SharedTransform target;

        public LayerMask allianceLayer;

        private SkeletonAnimation spine;

        private float timer = 0f;

        private float duration = 0;
        
        public override void OnStart()
        {
            base.OnStart();

            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }

            creature.FlipX(target.Value.position - Owner.transform.position);

            timer = 0;
            duration = 0;
            TrackEntry alarm = spine.state.SetAnimation(0, "alarm", false);
            // Queued with zero delay after alarm, so the total wait is the sum of both clips, e.g.
            // 1.0 s plus 1.5 s gives 2.5 s.
            TrackEntry call = spine.state.AddAnimation(0, "call", false, 0);
            duration += alarm.Animation.Duration;
            duration += call.Animation.Duration;
            creature.target = target.Value;
            
            call.Event += (entry, e) =>
            {
                if (e.Data.Name == "sound_whistle")
                {
                    PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXAlertWave).transform.position = creature.Center.position;
                    // The mask is built from the owner's own layer, so the search only finds
                    // colliders on that layer.
                    int layer = 1 << gameObject.layer;
                    
                    foreach (Collider2D item in Physics2D.OverlapCircleAll(transform.position, creature.alertDistance * 2f, layer))
                    {
                        CreatureObject co = item.GetComponentInParent<CreatureObject>();
                        // Skips colliders with no CreatureObject parent and creatures that already
                        // have a target, so only creatures without a target are alerted.
                        if (co == null || co.target != null)
                        {
                            continue;
                        }

                        co.SendAlert();
                        PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXAlertWave).transform.position = co.Center.position;

                    }
                }
            };
        }
        
        public override TaskStatus OnUpdate()
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                isFinished = true;
                // Assigns the shared target again after the clips, restoring it if it changed
                // while the animation played.
                creature.target = target.Value;
            }
            
            if (isFinished) return TaskStatus.Success;
            return TaskStatus.Running;
        }
    }
}
