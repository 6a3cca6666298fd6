/*
 * Succeeds when the boss's current GrapesShape matches the shape set on this task and fails
 * otherwise; the boss reference is cast once and cached.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class IsGrapeState : CreatureConditional
	{
		public GrapesShape grapesShape;

		private BossDrameLinObject boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossDrameLinObject);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if (boss.GrapesShape == grapesShape)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
