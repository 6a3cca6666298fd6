/*
 * Single attack action: OnStart aims at the creature's target if there is one, begins the attack,
 * and fires once only if CanAttack allows it. OnUpdate fails when no attack was fired and usually
 * succeeds at once. A humanoid whose current weapon uses end or endDelay attack timing keeps the
 * task running until MaxAccumulatedTime has passed. OnEnd calls AttackEnd only when an attack was
 * fired.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Steering")]
    [TaskDescription("攻击目标")]
    public class Attack : CreatureAction
    {
        private bool hasAttacked = false;
        private float timer = 0;

        public override void OnStart()
        {
            base.OnStart();

            if (creature.target != null)
            {
                var dir = (creature.target.position - transform.position).normalized;
                creature.Aim(dir, true);
            }

            hasAttacked = false;
            creature.AttackStart();

            if (creature.CanAttack())
            {
                creature.Attack();
                hasAttacked = true;
                timer = 0;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (hasAttacked)
            {
                if (creature is HumanoidObject)
                {
                    var w = (creature as HumanoidObject).CurrentWeapon;
                    if (w.attackTime == Weapon.AttackTime.end ||
                        w.attackTime == Weapon.AttackTime.endDelay)
                    {
                        // The timer was reset when the attack fired in OnStart. For example, a
                        // MaxAccumulatedTime of 0.5 keeps the task Running for about half a second
                        // of frames.
                        timer += UnityEngine.Time.deltaTime;
                        if (timer >= w.MaxAccumulatedTime)
                            return TaskStatus.Success;
                        else
                            return TaskStatus.Running;
                    }
                }
                
                return TaskStatus.Success;
            }
            else
                return TaskStatus.Failure;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            if (hasAttacked)
                creature.AttackEnd();
        }
    }
}
