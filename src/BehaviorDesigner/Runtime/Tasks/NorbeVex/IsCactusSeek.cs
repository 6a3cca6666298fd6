/*
 * Succeeds when the target lies outside a box around the creature: more than 1 above, more than 8
 * below, or more than 10 to either side. An offset of (0, 2), for example, succeeds.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class IsCactusSeek : CreatureConditional
	{
		public override TaskStatus OnUpdate()
		{
			if (creature.target == null)
			{
				return TaskStatus.Failure;
			}
			Vector3 vector = creature.target.position - creature.transform.position;
			if (vector.y > 1f || vector.y < -8f || Mathf.Abs(vector.x) > 10f)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
