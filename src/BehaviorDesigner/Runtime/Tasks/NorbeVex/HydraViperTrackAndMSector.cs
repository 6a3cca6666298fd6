/*
 * Runs an ice track and a fire sector together, each callback setting one of two flags. OnUpdate
 * succeeds only when both are set, a missing target sets both at once, and OnEnd stops the attack.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class HydraViperTrackAndMSector : CreatureAction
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
				boss.IceAttackTrack(delegate
				{
					isFinished = true;
				}, 0f);
				boss.FireAttackSector(delegate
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
