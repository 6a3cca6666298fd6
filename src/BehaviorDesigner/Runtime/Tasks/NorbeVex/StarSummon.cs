/*
 * Rolls the StarfruitObject creature 8 units toward its target. It plays roll_start with an 8-unit
 * attack warning, then a looping roll with damage on while a one-second tween moves the rigidbody.
 * Then damage goes off and roll_end plays before the task finishes. A 2D collision kills the
 * tween, but the one-second wait still runs. OnEnd turns damage off again so an interrupted roll
 * does not leave it on. With no target the task finishes at once.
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
	public class StarSummon : CreatureAction
	{
		private SkeletonAnimation spine;

		private Tweener tweener;
		
		/// <summary>
		/// A cached cast of the creature; OnEnd uses it without a check, so the creature must be a
		/// StarfruitObject.
		/// </summary>
		private StarfruitObject starFruit;

		public override void OnStart()
		{
			base.OnStart();
			if (spine == null)
			{
				spine = Owner.GetComponent<SkeletonAnimation>();
			}

			if (starFruit == null)
			{
				starFruit = creature as StarfruitObject;
			}

			if (creature.target == null)
			{
				isFinished = true;
				return;
			}

			creature.FlipX(creature.target.position - Owner.transform.position);
			// Normalized, so the direction * 8 below gives an 8-unit roll whatever the distance to
			// the target.
			Vector3 direction = (creature.target.position - transform.position).normalized;
			task = creature.StartCoroutine(RollAndSummon(direction));
		}
		
		public override TaskStatus OnUpdate()
		{
			if (isFinished) return TaskStatus.Success;
			return TaskStatus.Running;
		}

		public override void OnEnd()
		{
			base.OnEnd();
			starFruit.ActiveDamage(false);
		}

		private IEnumerator RollAndSummon(Vector3 direction)
		{
			TrackEntry entry = spine.state.SetAnimation(0, "roll_start", false);
			GlobalFunction.GetAttackWarningS(creature.Center.position, Quaternion.FromToRotation(Vector3.right, direction), 8f, -1);
			yield return new WaitForSeconds(entry.Animation.Duration);
			spine.state.SetAnimation(0, "roll", true);
			starFruit.ActiveDamage(true);
			tweener = creature.body2D.DOMove(transform.position + direction * 8, 1f).SetEase(Ease.InSine);
			yield return new WaitForSeconds(1f);
			starFruit.ActiveDamage(false);
			TrackEntry entry1 = spine.state.SetAnimation(0, "roll_end", false);
			yield return new WaitForSeconds(entry1.Animation.Duration);
			isFinished = true;
			task = null;
		}

		public override void OnCollisionEnter2D(Collision2D collision)
		{
			tweener?.Kill();
		}
	}
}
