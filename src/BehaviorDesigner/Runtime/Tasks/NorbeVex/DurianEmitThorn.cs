/*
 * Thorn barrage for the durian boss, run as a coroutine on the creature. It plays a wind-up clip,
 * then a looping attack while thorns are emitted one at a time, then the end clip. Only after that
 * does it set isFinished and clear the task handle.
 */
using System.Collections;
using Spine;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class DurianEmitThorn : CreatureAction
	{
		private BossDurianObject boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossDurianObject);
			}
			task = creature.StartCoroutine(EmitQueue());
		}

		private IEnumerator EmitQueue()
		{
			TrackEntry trackEntry = creature.PlayAnimation(0, "readyAttack", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			creature.PlayAnimation(0, "attack", loop: true);
			int density = 24;
			int step = 0;
			while (step < density * 3)
			{
				// Integer division gives 360 / 24 = 15 degrees per step. The 72 steps sweep three
				// full circles, one thorn every 0.05 s, about 3.6 s in all.
				Vector2 direction = Quaternion.Euler(0f, 0f, 360 / density * step) * Vector2.right;
				boss.EmitThorn(direction);
				step++;
				yield return new WaitForSeconds(0.05f);
			}
			trackEntry = creature.PlayAnimation(0, "endAttack", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			isFinished = true;
			task = null;
		}
	}
}
