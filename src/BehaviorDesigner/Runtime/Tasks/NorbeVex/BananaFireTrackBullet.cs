/*
 * Boss attack coroutine: readyAttack loops for 1 second, then attack loops for 1 second, then the
 * boss fires one tracking bullet. The task is marked finished one frame after the shot.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class BananaFireTrackBullet : CreatureAction
    {
        BossBananaGhost boss = null;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
                boss = creature as BossBananaGhost;

            task = creature.StartCoroutine(Firing());
        }

        System.Collections.IEnumerator Firing()
        {
            creature.PlayAnimation(0, "readyAttack", true);
            yield return new WaitForSeconds(1f);
            creature.PlayAnimation(0, "attack", true);
            yield return new WaitForSeconds(1f);
            boss.FireTrackBullet();
            // This one-frame wait puts the shot a frame ahead of isFinished being set.
            yield return null;
            isFinished = true;
            task = null;
        }
    }
}
