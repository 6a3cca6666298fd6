/*
 * Boss movement that seeks, every frame, to a point 4 units above the target. The point is lowered
 * to 1 unit below any Terrain a linecast hits between the target and that point. The task succeeds
 * on arrival, with a null target, or after 5 seconds.
 */
using UnityEngine;
using UnityEngine.AI;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class CactusSeek : CreatureAction
    {
        float timer = 0;
       
        public override void OnStart()
        {
            base.OnStart();
            timer = 0;
        }

        public override TaskStatus OnUpdate()
        {
            timer += Time.deltaTime;
            if (creature.target == null || timer > 5) {
                return TaskStatus.Success;
            }

            Vector3 dest = creature.target.position + Vector3.up * 4;
            var hit = Physics2D.Linecast(creature.target.position, dest, 
                1 << LayerMask.NameToLayer("Terrain"));
            if (hit)
                dest = hit.point + Vector2.down;

            creature.SeekTo(dest, () => {
                isFinished = true;
            });

            if (isFinished)
                return TaskStatus.Success;
            else
                return TaskStatus.Running;
        }
    }
}
