using Spine;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    /// <summary>
    /// Base of the rush tasks. Rush aims at the target once, plays the ready clip, then runs
    /// onBegin, loops the rush clip and dashes along that aim at speed for up to duration seconds.
    /// Terrain, a collision or the end of the task stop the dash; onEnd then runs once and the task
    /// succeeds. Without a target the task succeeds at once.
    /// </summary>
    public abstract class MonsterDash : CreatureAction
    {
        /// <summary>Dash speed in units per second.</summary>
        public float speed = 8f;

        /// <summary>Longest dash in seconds; speed 8 for 2 seconds covers 16 units.</summary>
        public float duration = 2f;

        private System.Action onRushEnd;
        private bool isRushing;
        // Counts the rushes, so a ready clip that completes after its task has ended starts nothing.
        private int rushId;

        /// <summary>
        /// isShowWarning draws the attack warning along the dash line while the ready clip plays.
        /// </summary>
        protected void Rush(string readyAnim, string rushAnim, System.Action onBegin, System.Action onEnd, bool isShowWarning)
        {
            if (NoTarget)
            {
                isFinished = true;
                return;
            }

            int id = ++rushId;
            // The aim is taken at wind-up, so the dash goes where the target stood then.
            Vector3 direction = (creature.target.position - creature.Center.position).normalized;
            creature.StopMove();
            creature.FlipX(direction);
            if (isShowWarning)
            {
                GlobalFunction.GetAttackWarningL(creature.Center.position, Quaternion.FromToRotation(Vector3.right, direction), speed * duration);
            }

            System.Action begin = () =>
            {
                if (id != rushId)
                {
                    return;
                }
                isRushing = true;
                onRushEnd = onEnd;
                if (onBegin != null)
                {
                    onBegin();
                }
                // The rush clip is set after onBegin, so it wins over any clip onBegin plays.
                creature.PlayAnimation(0, rushAnim, true, false, true);
                creature.FlipX(direction);
                creature.Move(direction * speed, duration, RushEnd, true);
            };

            TrackEntry ready = creature.PlayAnimation(0, readyAnim, false, false, true);
            if (ready == null)
            {
                begin();
            }
            else
            {
                ready.Complete += a => begin();
            }
        }

        /// <summary>Called by the creature when the dash stops, for whatever reason.</summary>
        private void RushEnd()
        {
            if (!isRushing)
            {
                return;
            }
            isRushing = false;
            var callback = onRushEnd;
            onRushEnd = null;
            if (callback != null)
            {
                callback();
            }
            isFinished = true;
        }

        public override void OnCollisionEnter2D(Collision2D collision)
        {
            // Any collision during the dash ends it; StopMove calls RushEnd.
            if (isRushing)
            {
                creature.StopMove();
            }
        }

        public override void OnEnd()
        {
            // A pending ready clip no longer starts the dash, and a running dash stops now.
            rushId++;
            if (isRushing)
            {
                creature.StopMove();
                isRushing = false;
                onRushEnd = null;
            }
            if (creature != null && creature.isAlive)
            {
                creature.Idle();
            }
            base.OnEnd();
        }
    }
}
