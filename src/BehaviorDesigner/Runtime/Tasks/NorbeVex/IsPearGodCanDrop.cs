/*
 * Conditional whose OnUpdate returns Success on every tick, after casting and caching the pear god
 * boss on start.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class IsPearGodCanDrop : CreatureConditional
	{
		public int targetLevel;

		private BossPearGodObject boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossPearGodObject);
			}
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}
	}
}
