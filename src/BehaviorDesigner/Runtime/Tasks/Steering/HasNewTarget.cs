/*
 * Calls WithinSight2D with 150, viewDistance, the target mask and a flag set for bosses or
 * leaders. If that returns a transform other than the current target, it writes it to the shared
 * target and succeeds; otherwise it fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.NorbeVex;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("更新新目标")]
	public class HasNewTarget : IsTargetNear
	{
		public override TaskStatus OnUpdate()
		{
			Transform newTarget = WithinSight2D(150f, creature.viewDistance, (int) creature.targetLayerMask, creature.IsBoss || creature.IsLeader);
			if (newTarget != null && creature.target != newTarget)
			{
				target.Value = newTarget;
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
