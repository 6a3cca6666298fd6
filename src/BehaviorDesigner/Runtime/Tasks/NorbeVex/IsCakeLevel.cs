/*
 * Conditional that succeeds when the cake boss's current Level equals targetLevel and fails
 * otherwise; the cast boss is cached on first start.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class IsCakeLevel : CreatureConditional
	{
		public int targetLevel;

		private BossCakeObject boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossCakeObject);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if (boss.Level == targetLevel)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
