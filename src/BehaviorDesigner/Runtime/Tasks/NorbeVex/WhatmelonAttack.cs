/*
 * Plays animationName once and succeeds after its clip length. When isDash is set, it also tweens
 * the rigidbody one unit left or right, by the sign of faceDirection.x, over the same duration.
 * OnEnd returns the creature to a looping idle.
 */
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("Custom")]
	public class WhatmelonAttack : CreatureAction
	{
		public string animationName;

		public bool isDash;
		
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
			if (isDash)
			{
				Vector3 direction = Vector3.zero;
				// Only a negative x counts as facing left; zero or positive x moves right.
				if (creature.faceDirection.x < 0) direction = Vector3.left;
				else direction = Vector3.right;
				creature.body2D.DOMove(creature.transform.position + direction, duration).SetEase(Ease.InSine);
			}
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
			spine.state.SetAnimation(0, "idle", true);
		}
	}
}
