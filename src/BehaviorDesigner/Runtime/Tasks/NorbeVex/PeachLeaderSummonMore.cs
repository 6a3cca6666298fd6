/*
 * Action that starts a coroutine on the creature that plays "sing_long" on animation track 1.
 * After that clip's length it marks the task finished and clears the stored coroutine handle.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    [TaskDescription("桃子队长大召唤术")]
    public class PeachLeaderSummonMore : CreatureAction
    {
        public override void OnStart()
        {
            base.OnStart();
            task = creature.StartCoroutine(Sing());
        }

        private IEnumerator Sing()
        {
            var ts = creature.PlayAnimation(1,"sing_long",false, true);
            // Finishing waits for exactly one play of the clip.
            yield return new WaitForSeconds(ts.Animation.Duration);
            isFinished = true;
            task = null;
        }

    }
}
