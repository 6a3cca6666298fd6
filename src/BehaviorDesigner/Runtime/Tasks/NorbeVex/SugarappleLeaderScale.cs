/*
 * Action that passes addScale to ChangeScale on the creature as a SugarappleLeaderObject when it
 * starts, and succeeds on its first update.
 */
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    [TaskDescription("釋迦缩放")]
    public class SugarappleLeaderScale : CreatureAction
    {
        public float addScale;
        public override void OnStart()
        {
            base.OnStart();
            (creature as SugarappleLeaderObject).ChangeScale(addScale);
        } 

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
