/*
 * Pet action that keeps an existing living master. Otherwise it picks the closest CreatureObject
 * within range on the given layers that is neither the pet itself nor another pet, assigns it
 * through SetMaster and succeeds; it fails when nobody qualifies.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    [TaskDescription("寻找主人")]
    public class FindMaster : CreatureAction
    {
        public float range = 30;

        public LayerMask layerMask;

        public override TaskStatus OnUpdate()
        {
            var pet = creature.GetComponent<PetObjectAddon>();
            if (pet.master != null && pet.master.isAlive)
            {
                return TaskStatus.Success;
            }
            CreatureObject master = null;
            float minDis = Mathf.Infinity;
            var cols = Physics2D.OverlapCircleAll(transform.position, range, layerMask);
            foreach (var col in cols)
            {
                // GetComponentInParent lets a collider on a child object resolve to its owning
                // creature.
                var npc = col.GetComponentInParent<CreatureObject>();
                if (npc == null || npc == creature)
                {
                    continue;
                }

                if (npc.GetComponent<PetObjectAddon>() != null)
                {
                    continue;
                }
                // Distance is measured to each collider's transform, not the creature root, so
                // every collider of one creature is compared separately.
                var dis = Vector3.Distance(col.transform.position, transform.position);
                if (dis < minDis)
                {
                    minDis = dis;
                    master = npc;
                }
            }

            if (master == null)
            {
                return TaskStatus.Failure;
            }
            else
            {
                pet.SetMaster(master);
                return TaskStatus.Success;
            }
        }
    }
    
}
