/*
 * Boss fist combo: OnStart picks the first fist from the side the target is on. A coroutine then
 * punches with that fist and then the other, skips any fist marked broken, and always ends with
 * fist_born before finishing. With no target the task finishes at once without animating. OnEnd
 * stops the coroutine and idles the boss.
 */
using UnityEngine;
using UnityEngine.AI;
using Spine;
using Spine.Unity;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class CactusFistAttack : CreatureAction
    {
        // spine-csharp在Update中设置动画, bt也在Update中, 导致动画慢半拍.
        // 因此起协程的task结束时收尾
        bool isLeft;
        SkeletonAnimation spine = null;
        BossCactusObject boss = null;

        public override void OnStart()
        {
            base.OnStart();

            if (boss == null)
                boss = creature as BossCactusObject;

            if (spine == null)
                spine = Owner.GetComponent<SkeletonAnimation>();
                
            if(creature.target == null) {
                isFinished = true;
                return;
            }
            var seek = creature.target.position - creature.transform.position;
            // isLeft is true when the target lies to the right (positive x). That picks fist index
            // 0 and attack_L_fist first, then index 1 and attack_R_fist.
            isLeft = seek.x > 0;

            // It is started by name so OnEnd can stop it with the string form of StopCoroutine.
            StartCoroutine("AttackFist");
        }

        public override TaskStatus OnUpdate()
        {
            if (isFinished)
                return TaskStatus.Success;
            else
                return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            StopCoroutine("AttackFist");
            boss.Idle();
        }

        System.Collections.IEnumerator AttackFist()
        {
            // The track stays null when both fists are broken, and fist_born still plays below.
            TrackEntry track = null;
            
            if (!boss.fists[isLeft ? 0 : 1].isBroken) {
                track = spine.state.SetAnimation(0, isLeft ? "attack_L_fist" : "attack_R_fist", false);
                yield return new WaitForSeconds(track.Animation.Duration);
            }

            if (!boss.fists[isLeft ? 1 : 0].isBroken) {
                track = spine.state.SetAnimation(0, isLeft ? "attack_R_fist" : "attack_L_fist", false);
                yield return new WaitForSeconds(track.Animation.Duration);
            }

            track = spine.state.SetAnimation(0, "fist_born", false);
            yield return new WaitForSeconds(track.Animation.Duration);
            isFinished = true;
        }
    }
}
