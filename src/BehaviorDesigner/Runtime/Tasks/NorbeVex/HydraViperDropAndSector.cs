/*
 * Chains two fire drops back to back while a main sector attack runs alongside. The task succeeds
 * once the second drop's callback and the sector's callback have both set their flags; with no
 * target, both flags are set immediately, and OnEnd stops the boss attack.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class HydraViperDropAndSector : CreatureAction
	{
		private BossHydraViper boss;

		private bool isFinished2;

		public override void OnStart()
		{
			base.OnStart();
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
					boss.FireAttackDrop(delegate
					{
						isFinished = true;
					}, 0f);
				}, 0f);
				boss.MainAttackSector(delegate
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
