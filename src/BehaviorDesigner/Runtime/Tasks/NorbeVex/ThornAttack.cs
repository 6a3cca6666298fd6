/*
 * Waits delay seconds, plays attack with idle queued to loop after it, and sets isFinished once
 * the attack clip's length has passed. The coroutine is held so OnEnd can stop it when the task
 * ends early, which keeps a late animation change or isFinished from firing after the task.
 */
using BehaviorDesigner.Runtime.Tasks;
using Spine;
using Spine.Unity;
using UnityEngine;

using System.Collections;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Custom")]
    [TaskDescription("突刺攻击")]
    public class ThornAttack : CreatureAction
    {
        public float delay = 0.1f;
        
        private SkeletonAnimation spine;

        private Coroutine coroutine;

        public override void OnStart()
        {
            base.OnStart();
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            
            coroutine = creature.StartCoroutine(DelayAttack());
        }
        
        public override TaskStatus OnUpdate()
        {
            if (isFinished) return TaskStatus.Success;
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            creature.StopCoroutine(coroutine);
        }

        private IEnumerator DelayAttack()
        {
            yield return new WaitForSeconds(delay);
            TrackEntry attack = spine.state.SetAnimation(0, "attack", false);
            // Queued with zero delay, so the creature goes back to a looping idle as soon as
            // attack ends.
            spine.state.AddAnimation(0, "idle", true, 0f);
            float t = attack.Animation.Duration;
            yield return new WaitForSeconds(t);
            isFinished = true;
        }
    }
}
