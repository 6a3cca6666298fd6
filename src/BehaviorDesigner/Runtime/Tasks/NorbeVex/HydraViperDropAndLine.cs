/*
 * Runs a fire drop and an ice line attack in parallel, each with its own completion flag, and
 * succeeds only once both callbacks have fired. With no target, both flags are set at once; OnEnd
 * calls StopAttack.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class HydraViperDropAndLine : CreatureAction
	{
		private BossHydraViper boss;

		private bool isFinished2;

		public override void OnStart()
		{
			base.OnStart();
			// Reset on each run because this field keeps its value from the previous execution of
			// the task.
			isFinished2 = false;
			if (boss == null)
			{
				boss = (creature as BossHydraViper);
			}
			if (boss.target == null)
			{
				isFinished = (isFinished2 = true);
			}
			else
			{
				boss.FireAttackDrop(delegate
				{
					isFinished = true;
				}, 0f);
				boss.IceAttackLine(delegate
				{
					isFinished2 = true;
				}, 0f);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if (isFinished && isFinished2)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Running;
		}

		public override void OnEnd()
		{
			base.OnEnd();
			boss.StopAttack();
		}
	}
}
