/*
 * Boss action that plays the non-looping intoGhostStyle animation in a coroutine on the creature.
 * It waits the animation's full length, then starts the boss's ghost mode and marks the task
 * finished.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class BananaIntoGhost : CreatureAction
    {
        BossBananaGhost boss = null;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
                boss = creature as BossBananaGhost;

            task = creature.StartCoroutine(IntoGhost());
        }

        System.Collections.IEnumerator IntoGhost()
        {
            var track = creature.PlayAnimation(0, "intoGhostStyle", false);
            // The track's duration is read when the animation is set, so the wait matches exactly
            // one play.
            yield return new WaitForSeconds(track.Animation.Duration);
            boss.GhostModeStart();
            isFinished = true;
            task = null;
        }


    }
}
