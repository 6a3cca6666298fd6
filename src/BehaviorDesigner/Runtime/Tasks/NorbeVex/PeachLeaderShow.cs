/*
 * Action that calls Show on the creature as a PeachObject when it starts, and succeeds on its
 * first update.
 */
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    [TaskDescription("桃子队长现身")]
    public class PeachLeaderShow : CreatureAction
    {
        public override void OnStart()
        {
            base.OnStart();
            (creature as PeachObject).Show();
        } 

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
