/*
 * Moves the creature evadeDistance away from its target and succeeds when SeekTo reports arrival.
 * The direction points away from the target, rotated about z by a random angle from -90 to 90
 * degrees. A positive duration caps the attempt, and the task fails while the creature cannot
 * move.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("躲避敌人")]
	public class Evade : CreatureAction
	{
		public float evadeDistance = 2f;

		public float duration;

		private float timer;
		
		public override void OnStart()
		{
			base.OnStart();
			
			if (creature.target == null)
			{
				isFinished = true;
				return;
			}

			Vector3 direction = Quaternion.Euler(new Vector3(0, 0, Random.Range(-90f, 90f))) *
			                    (Owner.transform.position - creature.target.position);
			Vector3 v3 = Owner.transform.position + direction.normalized * evadeDistance;
			creature.SeekTo(v3, () => isFinished = true);
			timer = 0;
		}
		
		public override TaskStatus OnUpdate()
		{
			if (creature.CanNotMove)
			{
				return TaskStatus.Failure;
			}
			// A zero or negative duration means no time limit, so only arrival finishes the task.
			if (duration > 0)
			{
				timer += Time.deltaTime;
				if (timer > duration)
				{
					isFinished = true;
				}
			}
			
			if (isFinished) return TaskStatus.Success;
			return TaskStatus.Running;
		}
		
	}
}
