/*
 * Single laser attack that succeeds when the boss calls back, or on the first update if there is
 * no target. OnEnd calls StopAttack whether or not the laser completed.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class HydraViperLaser : CreatureAction
	{
		private BossHydraViper boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossHydraViper);
			}
			if (boss.target == null)
			{
				isFinished = true;
			}
			else
			{
				boss.MainAttackLaser(delegate
				{
					isFinished = true;
				}, 0f);
			}
		}

		public override TaskStatus OnUpdate()
		{
			if (isFinished)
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
