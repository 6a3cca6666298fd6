/*
 * Weak-state action for the boss. OnStart enters the weak status and runs a coroutine on the
 * creature that plays the fall, a dizzy loop and the get-up in order before setting isFinished.
 * OnEnd exits the weak status and idles the boss only while it is alive.
 */
using System.Collections;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class CakeWeak : CreatureAction
	{
		private SkeletonAnimation spine;

		private BossObject boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossObject);
			}
			if (spine == null)
			{
				spine = base.Owner.GetComponent<SkeletonAnimation>();
			}
			boss.EnterWeakStatus();
			task = creature.StartCoroutine(WeakStatus());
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
			if (boss.isAlive)
			{
				boss.ExitWeakStatus();
				boss.Idle();
			}
		}

		private IEnumerator WeakStatus()
		{
			TrackEntry trackEntry = spine.state.SetAnimation(0, "2F_hit_the_ice_and_down", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			spine.state.SetAnimation(0, "2F_tizzy_loop", loop: true);
			// Fixed hold of 5 seconds; the total task time is this plus the lengths of the fall
			// and get-up clips.
			yield return new WaitForSeconds(5f);
			trackEntry = spine.state.SetAnimation(0, "2F_get_up", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			isFinished = true;
		}
	}
}
