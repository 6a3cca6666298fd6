/*
 * Switches the cake boss to targetLevel and waits out the matching transition clip by counting
 * time in OnUpdate rather than with a coroutine. On end it writes Time.time into switchCD, so that
 * shared value holds the moment of the last switch.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class CakeSwitchLevel : CreatureAction
	{
		public int targetLevel;

		public SharedFloat switchCD;

		private SkeletonAnimation spine;

		private BossCakeObject boss;

		private float timer;

		private float duration;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossCakeObject);
			}
			if (spine == null)
			{
				spine = base.Owner.GetComponent<SkeletonAnimation>();
			}
			SwitchLevel(targetLevel);
		}

		public override TaskStatus OnUpdate()
		{
			timer += Time.deltaTime;
			if (timer >= duration)
			{
				isFinished = true;
			}
			if (isFinished)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Running;
		}

		public override void OnEnd()
		{
			base.OnEnd();
			switchCD.Value = Time.time;
		}

		private void SwitchLevel(int level)
		{
			boss.Level = level;
			// Only levels 1 and 2 pick a clip. Any other level keeps the stored duration, which is
			// zero on first use, so the task succeeds on its first update.
			if (level == 1)
			{
				TrackEntry trackEntry = spine.state.SetAnimation(0, "2F_get_1F", loop: false);
				duration = trackEntry.Animation.Duration;
			}
			else if (level == 2)
			{
				TrackEntry trackEntry2 = spine.state.SetAnimation(0, "1F_break", loop: false);
				duration = trackEntry2.Animation.Duration;
			}
			timer = 0f;
		}
	}
}
