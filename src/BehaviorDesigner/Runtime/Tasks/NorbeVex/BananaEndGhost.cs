/*
 * Boss action that plays the non-looping endGhostStyle animation in a coroutine on the creature.
 * It waits the animation's full duration, then ends the boss's ghost mode and marks the task
 * finished.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class BananaEndGhost : CreatureAction
    {
        BossBananaGhost boss = null;

        public override void OnStart()
        {
            base.OnStart();
            // The cast is done once and kept across later runs of this task.
            if (boss == null)
                boss = creature as BossBananaGhost;

            task = creature.StartCoroutine(EndGhost());
        }

        System.Collections.IEnumerator EndGhost()
        {
            var track = creature.PlayAnimation(0, "endGhostStyle", false);
            yield return new WaitForSeconds(track.Animation.Duration);
            boss.GhostModeEnd();
            isFinished = true;
            task = null;
        }


    }
}
