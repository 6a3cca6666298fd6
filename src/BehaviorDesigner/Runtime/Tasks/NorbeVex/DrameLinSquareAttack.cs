/*
 * Fires the square attack once in OnStart and reports Success on the first update, without waiting
 * for the attack to play out.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class DrameLinSquareAttack : CreatureAction
	{
		private BossDrameLinObject boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossDrameLinObject);
			}
			boss.SquareAttack();
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}
	}
}
