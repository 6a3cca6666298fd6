/*
 * Alert action: when a shared target exists, it plays the creature's alarm animation facing the
 * target, adopts that target and waits for the animation's length. When the wait is over, every
 * creature within radius 3 on the owner's layer that has no target yet gets SendAlert. The task
 * fails on any update where the shared target is null.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("警觉，可向周围发出警报")]
    public class Alarm : CreatureAction
    {
        public SharedTransform target;

        float timer;
        float duration;

        public override void OnStart()
        {
            base.OnStart();
            timer = 0;

            // Without a target the duration stays 0, and OnUpdate then returns Failure at once
            // because of the null check.
            duration = 0;
            if (target.Value != null) {
                duration = creature.FreeAction("alarm", false);
                creature.FlipX(target.Value.position - Owner.transform.position);
                creature.target = target.Value;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (target.Value == null) {
                return TaskStatus.Failure;
            }

            timer += Time.deltaTime;
            if (timer > duration) {
                isFinished = true;
            }

            if (isFinished)
            {
                // Only the owner's own layer is searched. The loop's local creature hides the
                // field of the same name, so the alerts go to neighbours and not to this creature.
                var mask = 1 << gameObject.layer;
                foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, 3, mask))
                {
                    var creature = col.GetComponentInParent<CreatureObject>();
                    if (creature != null && creature.target == null)
                        creature.SendAlert();
                }
                
                return TaskStatus.Success;
            }
            else
                return TaskStatus.Running;
        }
    }

}
