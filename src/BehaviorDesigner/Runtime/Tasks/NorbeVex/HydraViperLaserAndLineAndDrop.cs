/*
 * Runs three attack streams at once, each tracked by its own flag: a laser, three ice lines
 * chained through their callbacks, and three fire drops chained the same way. OnUpdate waits for
 * all three flags. A missing target sets them all so the task succeeds at once, and OnEnd stops
 * the attack.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class HydraViperLaserAndLineAndDrop : CreatureAction
	{
		private BossHydraViper boss;

		private bool isFinished2;

		private bool isFinished3;

		public override void OnStart()
		{
			base.OnStart();
			isFinished2 = (isFinished3 = false);
			if (boss == null)
			{
				boss = (creature as BossHydraViper);
			}
			if (boss.target == null)
			{
				isFinished = (isFinished2 = (isFinished3 = true));
			}
			else
			{
				boss.MainAttackLaser(delegate
				{
					isFinished = true;
				}, 0f);
				boss.IceAttackLine(delegate
				{
					boss.IceAttackLine(delegate
					{
						boss.IceAttackLine(delegate
						{
							isFinished2 = true;
						}, 0f);
					}, 0f);
				}, 0f);
				boss.FireAttackDrop(delegate
				{
					boss.FireAttackDrop(delegate
					{
						boss.FireAttackDrop(delegate
						{
							isFinished3 = true;
						}, 0f);
					}, 0f);
				}, 0f);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if (isFinished && isFinished2 && isFinished3)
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
