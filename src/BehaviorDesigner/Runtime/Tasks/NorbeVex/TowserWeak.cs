/*
 * Behavior-tree action that enters weak status and switches the skeleton to the towser_weak skin,
 * looping stuporing_eye_plus for one second. It then switches to the towser_heathy skin, queues
 * stand_up, and succeeds after that animation's duration. OnEnd exits weak status and idles the
 * boss if it is still alive.
 */
using UnityEngine;
using System.Collections;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.Math;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityCharacterController;
using Spine.Unity;
using Spine;
using AnimationState = Spine.AnimationState;
using Event = Spine.Event;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class TowserWeak : CreatureAction
    {
        SkeletonAnimation spine;
        BossObject boss;
        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
            {
                boss = creature as BossObject;
            }
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            boss.EnterWeakStatus();
            task = creature.StartCoroutine(WeakStatus());
        }

        public override TaskStatus OnUpdate()
        {
            if (isFinished)
                return TaskStatus.Success;
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            if (boss.isAlive)
            {
                boss.ExitWeakStatus();
                boss.Idle();
            }
        }

        IEnumerator WeakStatus()
        {
            spine.skeleton.SetSkin("towser_weak");
            // Returning to the setup pose applies the new skin's default attachments to the slots.
            // Without it, slots would keep attachments from the previous skin.
            spine.skeleton.SetToSetupPose();
            spine.state.SetAnimation(0, "stuporing_eye_plus", true);
            yield return new WaitForSeconds(1f);
            spine.skeleton.SetSkin("towser_heathy");
            spine.skeleton.SetToSetupPose();
            // Queued after the current looping entry rather than replacing it.
            TrackEntry trackEntry =  spine.state.AddAnimation(0, "stand_up", false, 0);
            yield return new WaitForSeconds(trackEntry.Animation.Duration);
            isFinished = true;
        }
    }

}
