/*
 * Succeeds while the isWeak flag of the creature, cast to BossObject, is set; the creature must be
 * a BossObject.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	public class IsBossWeak : CreatureConditional
	{
		private BossObject boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = creature as BossObject;
			}
		}
		
		public override TaskStatus OnUpdate()
		{
			if (boss.isWeak)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
