/*
 * A cooldown gate on a shared timestamp. OnAwake starts the clock either now or one cdDuration
 * ago. Each start succeeds, and restamps lastTime, only when more than cdDuration has passed.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("CD是否结束")]
	public class IsCDOver : CreatureConditional
	{
		public bool isCoolDownOnAwake;

		public SharedFloat lastTime = 0f;
		
		public float cdDuration;

		private bool isCDOver;

		public override void OnAwake()
		{
			if (!isCoolDownOnAwake)
			{
				lastTime.Value = Time.time;
			}
			else
			{
				// Backdating by cdDuration lets the first check pass as soon as any time has
				// passed.
				lastTime.Value = Time.time - cdDuration;
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			
			if (Time.time - lastTime.Value > cdDuration)
			{
				isCDOver = true;
				lastTime.Value = Time.time;
			}
			else
			{
				isCDOver = false;
			}
		}

		public override TaskStatus OnUpdate()
		{
			if (isCDOver)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
