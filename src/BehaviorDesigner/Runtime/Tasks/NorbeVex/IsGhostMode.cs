/*
 * Conditional that succeeds while the banana ghost boss reports IsGhostMode and fails otherwise,
 * caching the cast boss on first start.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class IsGhostMode : CreatureConditional
	{
		private BossBananaGhost boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossBananaGhost);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if (boss.IsGhostMode)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
