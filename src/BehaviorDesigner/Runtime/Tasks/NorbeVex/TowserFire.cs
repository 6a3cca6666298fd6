/*
 * Behavior-tree action that faces the target and plays sneeze_ready. When that entry completes, a
 * coroutine performs times sneezes. Each sneeze faces the target again, plays sneeze once, stores
 * the target's current position in the boss's TargetPos, and waits the animation's duration. If
 * the target is lost, the loop ends early and the task finishes. OnEnd clears readyEntry and stops
 * the coroutine if it was started.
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
using DG.Tweening;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("BOSS")]
    public class TowserFire : CreatureAction
    {
        public int times = 3;


        SkeletonAnimation spine;
        BossTowserObject towser;
        Coroutine coroutine;
        TrackEntry readyEntry;

        public override void OnStart()
        {
            base.OnStart();
            if (spine == null)
            {
                spine = Owner.GetComponent<SkeletonAnimation>();
            }
            if (towser == null)
            {
                towser = Owner.GetComponent<BossTowserObject>();
            }
            // Precondition: creature.target must be set when this task starts.
            creature.FlipX(creature.target.position - transform.position);
            readyEntry = spine.state.SetAnimation(0, "sneeze_ready", false);
            readyEntry.Complete += (a) =>
            {
                // OnEnd sets readyEntry to null, so this check stops the handler from starting
                // Sneeze for a run that has already ended.
                if (a == readyEntry)
                    coroutine = creature.StartCoroutine(Sneeze());
            };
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
            readyEntry = null;
            if (coroutine != null)
            {
                creature.StopCoroutine(coroutine);
            }
        }

        IEnumerator Sneeze()
        {
            for (int i = 0; i < times; i++)
            {
                if (creature.target == null)
                {
                    isFinished = true;
                    yield break;
                }
                creature.FlipX(creature.target.position - transform.position);
                TrackEntry track = spine.state.SetAnimation(0, "sneeze", false);
                // Updated on every sneeze with the target's position at that moment.
                towser.TargetPos = creature.target.position;
                yield return new WaitForSeconds(track.Animation.Duration);
            }
            isFinished = true;
        }
    }

}
