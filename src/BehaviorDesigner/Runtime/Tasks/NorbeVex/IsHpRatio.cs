/*
 * Succeeds once for each ratio-sized block of HP lost, moving its threshold up each time.
 */
namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
	[TaskCategory("BOSS")]
	public class IsHpRatio : CreatureConditional
	{
		public float ratio = 0.25f;

		private float lastHp;

		public override TaskStatus OnUpdate()
		{
			// With HpMax 100 and ratio 0.25, a loss above 25 succeeds, then the loss must pass 50.
			if (lastHp + creature.HpMax * ratio < creature.HpMax - creature.CurrentHp)
			{
				lastHp += creature.HpMax * ratio;
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
