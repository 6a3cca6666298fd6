/*
 * Calls Suicide on the creature cast to RaspberryObject when started and reports success on the
 * first update; the creature must be a RaspberryObject.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("Custom")]
	public class RaspberryRunAway : CreatureAction
	{
		public override void OnStart()
		{
			base.OnStart();
			
			(creature as RaspberryObject).Suicide();
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}
	}
}
