/*
 * Succeeds when the direction from owner to target, measured in degrees as a z rotation from +x,
 * lies within minAngle and maxAngle inclusive; fails with no target.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("检查目标是否在某个角度内")]
	public class IsInAngle : CreatureConditional
	{
		public float minAngle;

		public float maxAngle;

		public override TaskStatus OnUpdate()
		{
			if (creature.target == null)
			{
				return TaskStatus.Failure;
			}

			bool arrive = false;

			// E.g. a target straight above the owner gives 90 and one straight below gives 270.
			float angle = Quaternion
				.FromToRotation(Vector3.right, creature.target.position - Owner.transform.position).eulerAngles.z;
			if (angle < 0)
			{
				angle += 360;
			}
			
			if (minAngle <= angle && angle <= maxAngle)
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
