/*
 * Plays attack once, facing the target if present, and succeeds when accumulated frame time
 * exceeds the clip duration.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("Custom")]
	public class SugarappleJump : CreatureAction
	{
		public SharedFloat lastTime;

		private SkeletonAnimation spine;
		
		private float timer = 0f;

		private float duration = 0;
		
		public override void OnStart()
		{
			base.OnStart();

			if (spine == null)
			{
				spine = Owner.GetComponent<SkeletonAnimation>();
			}

			if (creature.target != null)
			{
				creature.FlipX(creature.target.position - Owner.transform.position);
			}

			TrackEntry track = spine.state.SetAnimation(0, "attack", false);
			duration = track.Animation.Duration;
			timer = 0f;
		}

		public override TaskStatus OnUpdate()
		{
			// The test is strictly greater, so a 1.2 s clip succeeds on the first frame after 1.2
			// s have passed.
			timer += Time.deltaTime;
			if (timer > duration)
			{
				isFinished = true;
			}
			
			if (isFinished) return TaskStatus.Success;
			return TaskStatus.Running;
		}
	}
}
