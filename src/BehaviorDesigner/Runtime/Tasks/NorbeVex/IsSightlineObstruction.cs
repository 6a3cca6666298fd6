/*
 * Conditional that succeeds when the view to the target counts as blocked. That is the case when
 * the target is beyond viewDistance, or when a Default or Terrain collider lies on the line to the
 * target's CreatureObject. It fails with no target, with a clear line, or when the target has no
 * CreatureObject parent.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("与目标视线是否有阻挡")]
    public class IsSightlineObstruction : CreatureConditional
    {
        private int blockLayer;
        private bool isObstruction;

        public override void OnStart()
        {
            base.OnStart();
            isObstruction = false;
            blockLayer = (1 << LayerMask.NameToLayer("Default"))
                         | (1 << LayerMask.NameToLayer("Terrain"));
        }

        public override TaskStatus OnUpdate()
        {
            if (creature.target == null)
            {
                return TaskStatus.Failure;
            }

            // A target out of view range counts as obstructed without any raycast.
            if (Vector3.Distance(creature.target.position, Owner.transform.position) > creature.viewDistance)
            {
                isObstruction = true;
            }
            else
            {
                // The line is cast to the creature root's position rather than to the target
                // transform itself.
                var targetobj = creature.target.GetComponentInParent<CreatureObject>();
                if (targetobj == null)
                {
                    isObstruction = false;
                }
                else if (Physics2D.Linecast((Vector2) transform.position, (Vector2) targetobj.transform.position, blockLayer))
                {
                    isObstruction = true;
                }
                else
                {
                    isObstruction = false;
                }
            }

            return isObstruction ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
