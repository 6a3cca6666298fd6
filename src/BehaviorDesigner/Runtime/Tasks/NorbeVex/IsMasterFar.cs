/*
 * Pet conditional that succeeds when the owner is farther than range from its master. It fails
 * when closer or when there is no master.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    [TaskDescription("检查范围距离是否与条件相同")]
    public class IsMasterFar : CreatureConditional
    {
        public float range = 3;
        private PetObjectAddon pet;
        public override void OnStart()
        {
            base.OnStart();
            if (pet == null)
            {
                pet = GetComponent<PetObjectAddon>();
            }
        }

        public override TaskStatus OnUpdate()
        {
            
            if (pet.master == null)
            {
                return TaskStatus.Failure;
            }
            var isConditions = false;
            var distance = Vector3.Distance(pet.master.transform.position, Owner.transform.position);
            // A distance of exactly range counts as near: with range 3, a distance of 3.0 fails
            // and 3.01 succeeds.
            if (distance > range)
            {
                isConditions = true;
            }

            return isConditions ? TaskStatus.Success : TaskStatus.Failure;
        }
    }
}
