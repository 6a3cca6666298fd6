/*
 * Plays the ready, spawn and end clips in order in a coroutine on the creature, waiting the full
 * length of each. Only then does it set isFinished and clear the task handle so the tree can move
 * on.
 */
using System.Collections;
using Spine;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class DurianSpawnBeetle : CreatureAction
	{
		public override void OnStart()
		{
			base.OnStart();
			task = creature.StartCoroutine(SpawnQueue());
		}

		private IEnumerator SpawnQueue()
		{
			TrackEntry trackEntry = creature.PlayAnimation(0, "readyBorn", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			trackEntry = creature.PlayAnimation(0, "bornSlowBoy", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			trackEntry = creature.PlayAnimation(0, "endBorn", loop: false);
			yield return new WaitForSeconds(trackEntry.Animation.Duration);
			isFinished = true;
			task = null;
		}
	}
}
