/*
 * Action that calls Hide on the creature as a PeachObject when it starts, and succeeds on its
 * first update.
 */
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    [TaskDescription("桃子队长隐身")]
    public class PeachLeaderHide : CreatureAction
    {
        public override void OnStart()
        {
            base.OnStart();
            (creature as PeachObject).Hide();
        } 

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
