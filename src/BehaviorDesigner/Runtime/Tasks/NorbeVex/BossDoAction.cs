/*
 * DoAction variant that writes Time.time into the shared skillCD whenever it ends, recording when
 * the skill last finished.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks.Steering;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class BossDoAction : DoAction
    {
        public SharedFloat skillCD;

        public override void OnEnd()
        {
            base.OnEnd();
            skillCD.Value = Time.time;
        }
    }
}
