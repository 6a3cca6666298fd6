/*
 * Starts the creature's FreeAction with animationName, takes the value it returns as the task's
 * length, and succeeds once accumulated frame time exceeds it.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("执行动作")]
	public class DoAction : CreatureAction
	{
		public string animationName;

		private float duration;
		
		private float timer;

		public override void OnStart()
		{
			base.OnStart();
			
			duration = creature.FreeAction(animationName);
			timer = 0;
		}
		
		public override TaskStatus OnUpdate()
		{
			timer += Time.deltaTime;
			// A zero or negative duration succeeds on the first update.
			if (timer > duration)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Running;
		}
	}
}
