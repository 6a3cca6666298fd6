/*
 * Puts the boss into its weak state, plays a fixed Spine sequence, and only then lets the tree
 * move on. OnStart enters the weak state and launches the WeakStatus coroutine on the creature.
 * OnUpdate reports Running until that coroutine sets isFinished. OnEnd leaves the weak state and
 * returns the boss to idle, but only if it is still alive.
 */
using System.Collections;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class CactusWeak : CreatureAction
	{
		/// <summary>
		/// Seconds the flower loop holds between its opening and closing clips; the whole task runs
		/// longer because the knock-down, close, get-up and thorn clips are timed around it.
		/// </summary>
		public float weakDuration = 8f;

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
			// Runs on the creature and stops when the task ends; isFinished is set only when the
			// last wait completes.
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
			TrackEntry trackEntry = spine.state.SetAnimation(0, "knock_down", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			spine.state.SetAnimation(0, "lying", loop: true);
			// Track 1 layers the flower animation over the lying loop on track 0, so both play at
			// the same time.
			spine.state.SetAnimation(1, "flower_open_for_mix", loop: false);
			spine.state.AddAnimation(1, "flower_open_loop_for_mix", loop: true, 0f);
			yield return new WaitForSeconds(weakDuration);
			trackEntry = spine.state.SetAnimation(1, "flower_close_for_mix", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			trackEntry = spine.state.SetAnimation(0, "get_up", loop: false);
			TrackEntry trackEntry2 = spine.state.AddAnimation(0, "thorn_born", loop: false, 0f);
			spine.state.SetEmptyAnimation(1, 0.2f);
			// Waits for both track-0 clips because thorn_born is queued to start when get_up ends;
			// for example, a 1.2 s get-up and a 0.8 s thorn clip give a 2 s wait.
			yield return new WaitForSeconds(trackEntry.Animation.Duration + trackEntry2.Animation.Duration);
			isFinished = true;
		}
	}
}
