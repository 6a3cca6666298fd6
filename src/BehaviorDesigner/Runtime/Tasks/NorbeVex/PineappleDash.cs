/*
 * Charges the creature at its target. It plays ready_to_dash with an attack warning along the
 * path. When that clip completes, it plays a looping dash, starts the move and enables damage on a
 * PineappleObject. The charge ends through RushEnd, which is reached from the move's callback or
 * from any 2D collision. RushEnd plays attack, turns damage off, and sets isFinished when that
 * clip completes. With no target the task finishes at once.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("Custom")]
	public class PineappleDash : CreatureAction
	{
		private SkeletonAnimation spine;
		
		public override void OnStart()
		{
			base.OnStart();
			if (spine == null)
			{
				spine = Owner.GetComponent<SkeletonAnimation>();
			}

			if (creature.target == null)
			{
				isFinished = true;
				return;
			}

			Rush();
		}
		
		public override TaskStatus OnUpdate()
		{
			if (isFinished) return TaskStatus.Success;
			return TaskStatus.Running;
		}
		
		public override void OnEnd()
		{
			base.OnEnd();
			creature.StopMove();
		}

		public override void OnCollisionEnter2D(Collision2D collision)
		{
			RushEnd();
		}
		
		private void Rush()
		{
			// The offset from the creature's center to the target; its length sets the warning
			// length and the dash vector.
			Vector3 direction = creature.target.position - creature.Center.position;
			creature.FlipX(direction);
			TrackEntry t = spine.state.SetAnimation(0, "ready_to_dash", false);
			
			GlobalFunction.GetAttackWarningS(creature.transform.position, Quaternion.FromToRotation(Vector3.right, direction), direction.magnitude, -1);

			t.Complete += a =>
		    {
			    spine.state.SetAnimation(0, "dash", true);
			    // Passes the offset scaled by 1/0.5 with a 0.5 duration, e.g. a 3-unit offset
			    // becomes a 6-unit vector, with RushEnd as the completion callback.
			    creature.Move(direction / 0.5f, 0.5f, RushEnd, true);
			    creature.FlipX(direction);
			    if (creature is PineappleObject obj)
			    {
				    obj.ActiveDamage(true);
			    }
		    };
		}

		private void RushEnd()
		{
			if (!isFinished)
			{
				creature.StopMove();
			}

			// Reset so OnUpdate keeps returning Running until the attack clip's Complete event
			// sets it true again.
			isFinished = false;
			TrackEntry entry = spine.state.SetAnimation(0, "attack", false);
			entry.Complete += a => { isFinished = true; };
			if (creature is PineappleObject)
			{
				(creature as PineappleObject).ActiveDamage(false);
			}
		}
	}
}
