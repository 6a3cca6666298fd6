/*
 * Boss attack run as a coroutine on the creature: a looping readyAttack animation for 1.5 seconds,
 * then superAttack while it fires eight circle volleys 0.4 seconds apart. That makes about 4.7
 * seconds before the task is marked finished.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class BananaFireCircleBullets : CreatureAction
    {
        BossBananaGhost boss = null;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
                boss = creature as BossBananaGhost;

            task = creature.StartCoroutine(KeepFiring());
        }

        private System.Collections.IEnumerator KeepFiring()
        {
            creature.PlayAnimation(0, "readyAttack", true);
            yield return new WaitForSeconds(1.5f);
            creature.PlayAnimation(0, "superAttack", true);
            // The wait comes after every volley, including the eighth.
            for (int i = 0; i < 8; i++) {
                boss.FireCircleBullets();
                yield return new WaitForSeconds(0.4f);
            }
            isFinished = true;
            task = null;
        }
    }
}
