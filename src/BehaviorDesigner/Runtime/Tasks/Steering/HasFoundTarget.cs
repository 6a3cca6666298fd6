/*
 * Succeeds while the creature has a target and fails when it has none.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("目标是否找到")]
	public class HasFoundTarget : CreatureConditional
	{
		public override TaskStatus OnUpdate()
		{
			if (creature.target == null)
			{
				return TaskStatus.Failure;
			}

			return TaskStatus.Success;
		}
	}
}
