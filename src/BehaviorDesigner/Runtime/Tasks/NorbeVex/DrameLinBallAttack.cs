/*
 * Starts the boss ball attack and stays Running until the boss invokes the completion callback,
 * which sets isFinished.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class DrameLinBallAttack : CreatureAction
	{
		private BossDrameLinObject boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossDrameLinObject);
			}
			boss.BallAttack(delegate
			{
				isFinished = true;
			});
		}

		public override TaskStatus OnUpdate()
		{
			if (isFinished)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Running;
		}
	}
}
