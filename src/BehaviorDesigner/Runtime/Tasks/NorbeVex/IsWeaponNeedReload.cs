/*
 * Conditional that succeeds when the current weapon of the owner's HumanoidObject reports
 * NeedReload, and fails otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("武器是否需要Reload")]
    public class IsWeaponNeedReload : CreatureConditional
    {
        private HumanoidObject host;
        private bool isNeed;
        public override void OnStart()
        {
            base.OnStart();
            // Fetched again on every start rather than cached. CurrentWeapon is read fresh each
            // update, so the check follows whichever weapon is equipped.
            host = Owner.GetComponent<HumanoidObject>();
        }

        public override TaskStatus OnUpdate()
        {
            if (host.CurrentWeapon.NeedReload())
            {
                isNeed = true;
            }
            else
            {
                isNeed = false;
            }  
            return isNeed ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
