/*
 * Starts a laser, one ice track and two chained fire sectors together in OnStart, with the second
 * sector passing 0.5 rather than 0. Each stream's final callback sets one of three flags, and the
 * task succeeds once all are true, or at once with no target. OnEnd stops the attack.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class HydraViperLaserAndTrackAndMSector : CreatureAction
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
					isFinished2 = true;
				}, 0f);
				boss.FireAttackSector(delegate
				{
					boss.FireAttackSector(delegate
					{
						isFinished3 = true;
					}, 0.5f);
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
