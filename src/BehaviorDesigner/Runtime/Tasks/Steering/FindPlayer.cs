/*
 * Picks the nearest live, hurtable creature, other than the owner, within range on the target
 * layer mask. It stores that creature's Center in the shared target and succeeds only if one was
 * found.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("寻找玩家")]
	public class FindPlayer : CreatureAction
	{
		public SharedTransform target;

		public float range = 30f;
		
		public override void OnStart()
		{
			base.OnStart();
			Transform t = null;
			float d = float.PositiveInfinity;

			foreach (var VARIABLE in Physics2D.OverlapCircleAll(transform.position, range, (int) creature.targetLayerMask))
			{
				var c = VARIABLE.GetComponentInParent<CreatureObject>();
				// Colliders map to their parent creature, and the distance is taken from each
				// collider's transform, so a creature with several colliders is ranked by its
				// nearest one.
				if (c == null || c== creature || !c.isAlive || c.CanNotBeHurt) continue;
				float dt = Vector3.Distance(VARIABLE.transform.position, transform.position);
				if (dt < d)
				{
					d = dt;
					t = c.Center;
				}
			}
			// Null when no creature qualifies, which clears any earlier target and makes OnUpdate
			// fail.
			target.Value = t;
		}
		
		public override TaskStatus OnUpdate()
		{
			if (target.Value != null)
				return TaskStatus.Success;
			return TaskStatus.Failure;
		}
	}

}
