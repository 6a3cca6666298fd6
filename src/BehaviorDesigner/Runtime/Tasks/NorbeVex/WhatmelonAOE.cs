/*
 * Plays the configured animationName once and succeeds after its clip length has passed. When the
 * task ends, finished or interrupted, it sets idle without looping.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("Custom")]
	public class WhatmelonAOE : CreatureAction
	{
		/// <summary>
		/// Must name a clip of this skeleton; that clip's duration sets the task's length.
		/// </summary>
		public string animationName;

		private SkeletonAnimation spine;
		
		private float duration;
		
		private float timer;

		public override void OnStart()
		{
			base.OnStart();
			if (spine == null)
			{
				spine = Owner.GetComponent<SkeletonAnimation>();
			}

			timer = 0;

			TrackEntry track = spine.state.SetAnimation(0, animationName, false);
			duration = track.Animation.Duration;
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
			spine.state.SetAnimation(0, "idle", false);
		}
	}

}
