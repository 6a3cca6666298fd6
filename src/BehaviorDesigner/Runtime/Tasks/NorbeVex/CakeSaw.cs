/*
 * Saw-mode dash attack for the cake boss. After the transform clip completes, the boss dashes at
 * the target, and each collision cancels the current dash and starts a new one until the attack
 * count runs out. The task finishes in three ways: when a dash tween reaches its end, when a
 * collision finds no dashes left, or when there is no target.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class CakeSaw : CreatureAction
	{
		private int attackTimes;

		private SkeletonAnimation spine;

		private BossCakeObject boss;

		private Tweener rush;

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
			spine.state.SetAnimation(0, "2F_into_saw_mode", loop: false).Complete += delegate
			{
				spine.state.SetAnimation(0, "2F_saw_attack", loop: true);
				if (creature.target == null)
				{
					isFinished = true;
				}
				else
				{
					Vector3 normalized = (creature.target.position - transform.position).normalized;
					Dash(normalized);
				}
			};
			attackTimes = 3;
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
			if (!isFinished && rush != null)
			{
				rush.Kill();
			}
		}

		public override void OnCollisionEnter2D(Collision2D collision)
		{
			if (!isFinished && rush != null)
			{
				rush.Kill();
				rush = null;
			}
			// Post-decrement: with attackTimes at 3, the first three collisions re-dash and the
			// fourth finishes the task.
			if (attackTimes-- > 0 && creature.target != null)
			{
				Vector3 normalized = (creature.target.position - transform.position).normalized;
				Dash(normalized);
			}
			else
			{
				isFinished = true;
			}
		}

		private void Dash(Vector2 direction)
		{
			// Tilts the aim 15 degrees to one side or the other with equal odds. The end point is
			// then 80 units along that direction, reached in 4 seconds with an accelerating ease.
			Vector3 vector = Quaternion.Euler(0f, 0f, (Random.Range(0f, 1f) < 0.5f) ? 15f : (-15f)) * direction;
			creature.FlipX(vector);
			Vector2 endValue = new Vector3(transform.position.x, transform.position.y) + vector * 80f;
			rush = creature.body2D.DOMove(endValue, 4f, snapping: false).SetEase(Ease.InQuad).OnComplete(delegate
			{
				isFinished = true;
				rush = null;
			});
		}
	}
}
