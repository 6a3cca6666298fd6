/*
 * Plays the sing_HP animation, calls SummonMinion on the attached PeachObject 0.8 seconds in, then
 * waits out the rest of the clip before setting isFinished.
 */
using System.Collections;
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("Custom")]
	[TaskDescription("召唤新的随从")]
	public class PeachSummon : CreatureAction
	{
		private PeachObject peach;

		public override void OnStart()
		{
			base.OnStart();
			if (peach == null)
			{
				peach = transform.GetComponent<PeachObject>();
			}
			task = creature.StartCoroutine(Sing());
		}

		private IEnumerator Sing()
		{
			TrackEntry entry = creature.PlayAnimation(0, "sing_HP", false);
			yield return new WaitForSeconds(0.8f);
			peach.SummonMinion();
			// Waits the rest of the clip, e.g. a 2.0 s clip leaves 1.2 s; with no entry the task
			// finishes right away.
			if (entry != null) yield return new WaitForSeconds(entry.Animation.Duration - 0.8f);
			isFinished = true;
			task = null;
		}
	}
}
