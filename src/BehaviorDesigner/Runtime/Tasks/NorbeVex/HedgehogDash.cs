/*
 * Pet dash that runs the inherited Rush with the "attack" and "surround" animations, passing
 * callbacks that call the pet's AttackStart and AttackEnd. AttackEnd is also called when the task
 * ends.
 */
using DG.Tweening;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Pet")]
    public class HedgehogDash : MonsterDash
    {
        private ContinuedAttackFollowPet pet;
        public override void OnStart()
        {
            base.OnStart();
            if (pet == null)
            {
                pet = Owner.GetComponent<ContinuedAttackFollowPet>();
            }
            Rush("attack", "surround", ()=>{pet.AttackStart();},()=>{pet.AttackEnd();},false);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            pet.AttackEnd();
        }
    }
}
