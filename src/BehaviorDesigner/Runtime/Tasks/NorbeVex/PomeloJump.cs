/*
 * Plays the attack clip once, facing the target if there is one, and succeeds once elapsed frame
 * time exceeds the clip length. On end it stamps jumpCD with Time.time, so any cooldown check
 * reading the same shared float measures from the jump's end.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("Custom")]
	public class PomeloJump : CreatureAction
	{
		public SharedFloat jumpCD;
        
		private SkeletonAnimation spine;
		
		private PomeloObject pomelo;
		
		private float timer = 0f;

		private float duration = 0;
	
		public override void OnStart()
		{
			base.OnStart();

			if (spine == null)
			{
				spine = Owner.GetComponent<SkeletonAnimation>();
			}

			if (pomelo == null)
			{
				pomelo = Owner.GetComponent<PomeloObject>();
			}

			if (creature.target != null)
			{
				creature.FlipX(creature.target.position - Owner.transform.position);
			}

			TrackEntry track = spine.state.SetAnimation(0, "attack", false);
			// The duration comes from the clip, so the timer follows the animation's real length.
			duration = track.Animation.Duration;
			timer = 0f;
		}

		public override TaskStatus OnUpdate()
		{
			timer += Time.deltaTime;
			if (timer > duration)
			{
				isFinished = true;
			}
			
			if (isFinished) return TaskStatus.Success;
			return TaskStatus.Running;
		}

		public override void OnEnd()
		{
			base.OnEnd();
			jumpCD.Value = Time.time;
		}
	}
}
