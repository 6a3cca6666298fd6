/*
 * Succeeds when the creature's target resolves to a CreatureObject less than besiegeRange plus 0.1
 * from the owner. Fails with no target or no parent creature.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("检查是否进入围攻距离")]
	public class IsBesiege : CreatureConditional
	{
		public override TaskStatus OnUpdate()
		{
			if (creature.target == null)
			{
				return TaskStatus.Failure;
			}

			bool arrive = false;
			var target = creature.target.GetComponentInParent<CreatureObject>();
			if (target == null)
			{
				return TaskStatus.Failure;
			}
				
			// E.g. with besiegeRange 3, a distance of 3.05 succeeds but 3.1 does not.
			if (Vector3.Distance(target.transform.position, Owner.transform.position) - creature.besiegeRange <
			    0.1f)
			{
				arrive = true;
			}

			if (arrive == false)
			{
				return TaskStatus.Failure;
			}
			
			return TaskStatus.Success;
		}
	}

}
