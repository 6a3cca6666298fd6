/*
 * Leaps at the target. After the ready_jump_attack clip, it tweens the rigidbody over 0.6 seconds
 * to a point between where the target stood before and after the wind-up. It finishes after the
 * jump_attack clip's length. The target is checked before and after the wind-up, and the task
 * finishes at once if there is none. A 2D collision kills the tween.
 */
using System.Collections;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("Custom")]
	public class SharkJumpBite : CreatureAction
	{
		private SkeletonAnimation spine;
		
		private Tweener tweener;

		public override void OnStart()
		{
			base.OnStart();
			
			if (spine == null)
			{
				spine = Owner.GetComponent<SkeletonAnimation>();
			}
			
			task = creature.StartCoroutine(JumpBite());
		}
		
		public override TaskStatus OnUpdate()
		{
			if (isFinished) return TaskStatus.Success;
			return TaskStatus.Running;
		}

		private IEnumerator JumpBite()
		{
			if (creature.target == null)
			{
				isFinished = true;
				yield break;
			}

			creature.FlipX(creature.target.position - Owner.transform.position);
			TrackEntry entry = spine.state.SetAnimation(0, "ready_jump_attack", false);
			Vector3 end = creature.target.position;
			yield return new WaitForSeconds(entry.Animation.Duration);
			if (creature.target == null)
			{
				isFinished = true;
				yield break;
			}
			creature.FlipX(creature.target.position - Owner.transform.position);
			// Averages the two samples, e.g. (0,0) before and (4,2) after give (2,1).
			end = (creature.target.position + end) / 2;
			TrackEntry entry1 = spine.state.AddAnimation(0, "jump_attack", false, 0);
			tweener = creature.body2D.DOMove(end, 0.6f).SetEase(Ease.InSine);
			yield return new WaitForSeconds(entry1.Animation.Duration);
			task = null;
			isFinished = true;
		}

		public override void OnCollisionEnter2D(Collision2D collision)
		{
			tweener?.Kill();
		}
	}
}
