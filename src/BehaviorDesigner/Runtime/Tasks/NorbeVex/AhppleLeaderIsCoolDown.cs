/*
 * Behavior-tree check that succeeds only when the leader creature has a current gadget and that
 * gadget reports it can be used. Otherwise it fails, so the tree can branch on whether the skill
 * is ready.
 */
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    [TaskDescription("苹果队长技能是否冷却完毕")]
    public class AhppleLeaderIsCoolDown : CreatureAction
    {
        private AhppleLeaderObject ahppleLeader;
        public override void OnStart()
        {
            base.OnStart();
            if (ahppleLeader == null)
            {
                // Cached after the first start, so the cast runs once per task instance.
                ahppleLeader = creature as AhppleLeaderObject;
            }
        } 

        public override TaskStatus OnUpdate()
        {
            if (ahppleLeader.currentGadget != null && ahppleLeader.currentGadget.CanUse())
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
