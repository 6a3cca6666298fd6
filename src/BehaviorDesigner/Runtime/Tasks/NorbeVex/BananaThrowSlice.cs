/*
 * Boss action that throws three slices from a coroutine on the creature, one per second. It is
 * marked finished about three seconds after it starts.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class BananaThrowSlice : CreatureAction
    {
        BossBananaGhost boss = null;

        public override void OnStart()
        {
            base.OnStart();
            if (boss == null)
                boss = creature as BossBananaGhost;

            task = creature.StartCoroutine(KeepThrowing());
        }

        System.Collections.IEnumerator KeepThrowing()
        {
            // The first throw is immediate, and the wait after the third throw still runs before
            // the task finishes.
            for (int i = 0; i < 3; i++) {
                boss.ThrowSlice();
                yield return new WaitForSeconds(1);
            }
            isFinished = true;
            task = null;
        }
    }
}
