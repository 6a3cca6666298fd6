/*
 * Super-saw charge for the cake boss, run as a named coroutine started in OnStart. The coroutine
 * plays the entry clip, switches the boss into super-saw mode, and moves it toward the target for
 * duration seconds. OnEnd stops the coroutine and calls EndSuperSaw and StopMove, whatever point
 * the coroutine reached.
 */
using System.Collections;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class CakeSuperSaw : CreatureAction
	{
		private float duration = 5f;

		private SkeletonAnimation spine;

		private BossCakeObject boss;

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
			StartCoroutine("SuperSaw");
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
			StopCoroutine("SuperSaw");
			boss.EndSuperSaw();
			creature.StopMove();
		}

		private IEnumerator SuperSaw()
		{
			TrackEntry trackEntry = spine.state.SetAnimation(0, "2F_into_super_saw_mode", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			spine.state.SetAnimation(0, "2F_super_saw_attack", loop: true);
			boss.StartSuperSaw();
			if (creature.target == null)
			{
				isFinished = true;
				yield break;
			}
			// The direction is taken once, from the boss center to the target, and scaled by 8 for
			// the whole move.
			Vector3 v = (creature.target.position - creature.Center.position).normalized;
			creature.Move(v * 8f, duration, null, true);
			yield return new WaitForSeconds(duration);
			isFinished = true;
		}
	}
}
