/*
 * Puts the creature idle, starts free_action through FreeAction, and succeeds once accumulated
 * frame time exceeds the duration it returns.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("无聊发呆")]
	public class FreeAction : CreatureAction
	{
		private string animationName = "free_action";

		private float duration;
		private float timer;

		public override void OnStart()
		{
			base.OnStart();
			
			creature.Idle();
			duration = creature.FreeAction(animationName);
			timer = 0;
		}
		
		public override TaskStatus OnUpdate()
		{
			timer += Time.deltaTime;
			if (timer > duration)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Running;
		}
	}
}
