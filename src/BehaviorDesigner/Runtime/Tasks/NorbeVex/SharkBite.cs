/*
 * Charges the target in three dash steps. A ready_to_dash clip plays with an attack warning
 * covering all three steps. Then each dash clip tweens the rigidbody 2.5 units forward, and tied
 * loops for 2.5 seconds before the task finishes. A 2D collision kills the running tween, but the
 * coroutine keeps its timing. With no target the task finishes at once.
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
	public class SharkBite : CreatureAction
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

			if (creature.target == null)
			{
				isFinished = true;
				return;
			}
			
			creature.FlipX(creature.target.position - Owner.transform.position);
			// The unit direction scaled to 2.5, the length of one dash step.
			Vector3 direction = (creature.target.position - transform.position).normalized * 2.5f;
			task = creature.StartCoroutine(BiteAndDash(direction));

		}

		public override TaskStatus OnUpdate()
		{
			if (isFinished) return TaskStatus.Success;
			return TaskStatus.Running;
		}

		private IEnumerator BiteAndDash(Vector3 direction)
		{
			TrackEntry entry = spine.state.SetAnimation(0, "ready_to_dash", false);
			// The warning covers three step lengths, e.g. 2.5 × 3 = 7.5 units, to match the three
			// dashes below.
			GlobalFunction.GetAttackWarningS(creature.Center.position, Quaternion.FromToRotation(Vector3.right, direction), direction.magnitude * 3f, -1);
			yield return new WaitForSeconds(entry.Animation.Duration);
			for (int i = 0; i < 3; ++i)
			{
				float d = spine.state.SetAnimation(0, "dash", false).Animation.Duration;
				// Each step starts from the current position, so a step cut short by a collision
				// shortens the total distance.
				tweener = creature.body2D.DOMove(transform.position + direction, d).SetEase(Ease.InSine);
				yield return new WaitForSeconds(d);
			}
			spine.state.SetAnimation(0, "tied", true);
			yield return new WaitForSeconds(2.5f);
			isFinished = true;
			task = null;
		}

		public override void OnCollisionEnter2D(Collision2D collision)
		{
			tweener?.Kill();
		}

	}
}
