/*
 * Starts a laser, two ice tracks chained through their callbacks, and three fire drops chained the
 * same way, all at once. Each stream sets its own flag, and OnUpdate succeeds only when all three
 * are set. With no target, every flag is set immediately; OnEnd calls StopAttack in either case.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class HydraViperLaserAndTrackAndDrop : CreatureAction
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
				boss.IceAttackTrack(delegate
				{
					boss.IceAttackTrack(delegate
					{
						isFinished2 = true;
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
