/*
 * On start, searches besiegeRange around the owner on allianceLayer for the nearest creature whose
 * CurrentHp is below HpMax, and stores its GameObject in result. The update succeeds only if one
 * was found. The owner is not excluded from the search.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Steering
{
	[TaskCategory("Steering")]
	[TaskDescription("附近是否有队友受伤")]
	public class IsAllianceHurt : CreatureConditional
	{
		[Tooltip("寻找队友的LayerMask")]
		public LayerMask allianceLayer;

		public SharedGameObject result;

		public override void OnStart()
		{
			base.OnStart();

			// Cleared first, so a stale result from an earlier run never makes the check succeed.
			result.Value = null;
			
			Collider2D[] beSaved = Physics2D.OverlapCircleAll(transform.position, creature.besiegeRange, allianceLayer);
			// The starting distance; a hurt creature 9999 units or more away is never picked.
			float close = 9999f;
			foreach (var VARIABLE in beSaved)
			{
				var obj = VARIABLE.GetComponentInParent<CreatureObject>();
				if (obj == null) continue;
				if (obj.CurrentHp >= obj.HpMax) continue;
				
				float distance = Vector3.Distance(transform.position, obj.transform.position);
				if (distance < close)
				{
					close = distance;
					result.Value = obj.gameObject;
				}
			}
		}

		public override TaskStatus OnUpdate()
		{
			
			if (result.Value != null)
			{
				return TaskStatus.Success;
			}
			
			return TaskStatus.Failure;
		}

	}
}
