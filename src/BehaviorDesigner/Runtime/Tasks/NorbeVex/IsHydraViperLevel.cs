/*
 * Conditional that succeeds when the hydra viper boss's current Level equals targetLevel and fails
 * otherwise, caching the cast boss on first start.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class IsHydraViperLevel : CreatureConditional
	{
		public int targetLevel;

		private BossHydraViper boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossHydraViper);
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
