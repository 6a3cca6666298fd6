/*
 * Runs the same three-stage clip coroutine as the beetle spawn, but also calls SpwanBomber on the
 * boss partway through.
 */
using System.Collections;
using Spine;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class DurianSpawnBomber : CreatureAction
	{
		private BossDurianObject boss;

		public override void OnStart()
		{
			base.OnStart();
			if (boss == null)
			{
				boss = (creature as BossDurianObject);
			}
			task = creature.StartCoroutine(SpawnQueue());
		}

		private IEnumerator SpawnQueue()
		{
			TrackEntry trackEntry = creature.PlayAnimation(0, "readyBorn", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			trackEntry = creature.PlayAnimation(0, "bornFastBoy", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			// Spawns only after the bornFastBoy wait, so the bomber appears as that clip ends and
			// before the end clip starts.
			boss.SpwanBomber();
			trackEntry = creature.PlayAnimation(0, "endBorn", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			isFinished = true;
			task = null;
		}
	}
}
