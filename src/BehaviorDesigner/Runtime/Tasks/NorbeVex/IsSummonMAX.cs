/*
 * Conditional that asks the owner's ISummonControl component whether its summon cap is reached. It
 * succeeds when IsSummonMAX returns true and fails otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("是否召唤到上限")]
    public class IsSummonMAX : CreatureConditional
    {
        private ISummonControl host;

        public override void OnStart()
        {
            base.OnStart();
            if (host == null)
            {
                // Looked up once on the owner and cached for later starts.
                host = transform.GetComponent<ISummonControl>();
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (host.IsSummonMAX())
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
    }
}
