/*
 * Moves the creature toward a shared target and heals it. When the creature is within
 * healDistance, or SeekTo reports arrival, StartHeal stops it and plays sing_HP. It then starts a
 * coroutine that casts SkillHealHp with healValue on the target's CreatureObject after the clip
 * ends. The task fails while NoTarget holds.
 */
using System.Collections;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using Spine;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("Custom")]
	public class SeekToHeal : CreatureAction
	{
		public SharedGameObject target;

		public SharedFloat skillCD;

		public float healDistance;

		public float healValue;

		/// <summary>
		/// Set by StartHeal, so neither the range check nor SeekTo is issued again once the heal
		/// animation has begun.
		/// </summary>
		private bool isStop = false;
		
		public override void OnStart()
		{
			base.OnStart();
			isStop = false;
		}
		
		public override TaskStatus OnUpdate()
		{
			if (NoTarget)
			{
				return TaskStatus.Failure;
			}
				
			if (Vector3.Distance(transform.position, target.Value.transform.position) < healDistance &&
			    !isStop)
			{
				StartHeal();
			}

			if (!isStop)
			{
				creature.SeekTo(target.Value.transform.position, StartHeal);
			}

			if (isFinished) return TaskStatus.Success;
			return TaskStatus.Running;
		}

		private void StartHeal()
		{
			isStop = true;
			creature.Idle();
			TrackEntry s = creature.PlayAnimation(0, "sing_HP", false);
			task = creature.StartCoroutine(HealingTarget(s.Animation.Duration));
		}

		private IEnumerator HealingTarget(float waitTime)
		{
			yield return new WaitForSeconds(waitTime);
			new SkillHealHp(healValue, target.Value.GetComponentInChildren<CreatureObject>()).Cast();
			isFinished = true;
		}
	}
}
