/*
 * Leader action that aims at a point half a unit above the target, starts the main skill, and runs
 * for duration seconds. It calls MainSkillEnd when the task ends.
 */
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    [TaskDescription("使用技能")]
    public class MainSkill : CreatureAction
    {
        public float duration = 1;
        Vector3 offset = new Vector3(0, 0.5f, 0);
        
        private bool hasAttacked;
        private float timer;


        public override void OnStart()
        {
            base.OnStart();
            // Without a target nothing is aimed or started, yet the task still runs on the timer
            // and OnEnd still calls MainSkillEnd.
            if(creature.target == null) return;
            var faceDir = (Vector2) (creature.target.position + offset - transform.position).normalized;
            creature.Aim(faceDir);
            creature.MainSkillStart();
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

        public override void OnEnd()
        {
            base.OnEnd();
            creature.MainSkillEnd();
        }
    }
}
