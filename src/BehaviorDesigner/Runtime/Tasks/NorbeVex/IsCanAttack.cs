/*
 * Conditional that mirrors creature.CanAttack(): success when it returns true, failure otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    [TaskDescription("是否可以攻击")]
    public class IsCanAttack : CreatureConditional
    {
        public override TaskStatus OnUpdate()
        {
            if (creature.CanAttack())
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
