/*
 * Conditional that succeeds when the owner's PetObjectAddon has a master assigned and fails
 * otherwise; it does not check whether that master is alive.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    [TaskDescription("是否有主人")]
    public class HasMaster : CreatureConditional
    {
        private PetObjectAddon pet;

        public override void OnStart()
        {
            base.OnStart();
            if (pet == null)
            {
                // Looked up once and cached for later starts of the same task.
                pet = GetComponent<PetObjectAddon>();
            }
        }
        public override TaskStatus OnUpdate()
        {
            
            if (pet.master != null)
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
