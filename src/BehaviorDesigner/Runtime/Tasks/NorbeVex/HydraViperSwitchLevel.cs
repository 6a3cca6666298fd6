/*
 * Asks the boss to switch level and sets isFinished from its callback; this class does not
 * override OnUpdate.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class HydraViperSwitchLevel : CreatureAction
	{
		private BossHydraViper boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossHydraViper);
			}
			boss.SwitchLevel(delegate
			{
				isFinished = true;
			});
		}
	}
}
