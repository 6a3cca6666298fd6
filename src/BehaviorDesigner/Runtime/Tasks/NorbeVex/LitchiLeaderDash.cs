/*
 * Leader action that plans a two-leg bouncing roll toward the target and then performs it. The
 * Dash coroutine raycasts against Terrain and Obstacle for two stopping points, shows a warning
 * per leg, plays "roll_start", then tweens the body along both legs with damage on. While rolling,
 * OnUpdate drops fire; OnEnd kills an unfinished tween, stops Dash and turns damage off. With no
 * target, or when either raycast misses within 30 units, the task just succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.NorbeVex
{
    [TaskCategory("Leader")]
    public class LitchiLeaderDash : CreatureAction
    {
        public float speed = 4;

        /// <summary>
        /// Holds the latest leg's tween so OnEnd can kill it if the task is interrupted.
        /// </summary>
        private Tweener rush;

        private bool isRolling;
        private float lastDropTime;
        private LitchiLeaderObject litchi;
        public override void OnStart()
        {
            base.OnStart();

            litchi = creature as LitchiLeaderObject;
            isRolling = false;
            StartCoroutine("Dash");
        }

        public override TaskStatus OnUpdate()
        {
            // At 60 frames per second this drops fire about every fifth frame.
            if (isRolling && Time.time > lastDropTime + 0.07f)
            {
                lastDropTime = Time.time;

                litchi.DropFire();
            }

            return isFinished ? TaskStatus.Success : TaskStatus.Running;
        }

        public override void OnEnd()
        {
            if (!isFinished && rush != null)
            {
                rush.Kill(false);
            }

            // Stopping by name matches the string-based StartCoroutine call in OnStart.
            StopCoroutine("Dash");
            litchi.ActiveDamage(false);
        }

        private IEnumerator Dash()
        {
            if (creature.target == null)
            {
                isFinished = true;
                yield break;
            }
            int mask = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("Obstacle"));
            Vector3[] p = new Vector3[3];
            Vector3[] dir = new Vector3[3];
            float[] durations = new float[2];
            //起始位置为当前位置
            p[0] = creature.transform.position;

            //第一次方向为朝向目标的方向
            dir[0] = (creature.target.position - creature.transform.position).normalized;

            //循环两次得出两个落点
            for (int i = 0; i < 2; i++)
            {
                var result = Physics2D.Raycast(p[i], dir[i], 30, mask);
                if (result)
                {
                    //落点相对碰撞点后退0.5m,这样保证角色先撞墙再掉下来
                    p[i + 1] = ((Vector3) result.point - dir[i] * 0.5f);
                    //落点随机方向为入射角的反射方向
                    var rndAngle = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-40f, 40f));
                    dir[i + 1] = rndAngle * Vector3.Reflect(dir[i], (Vector3) result.normal);
                    // Each leg's duration is its length over speed, so a 6-unit leg at speed 4
                    // takes 1.5 s.
                    durations[i] = (p[i + 1] - p[i]).magnitude / speed;
                }
                else
                {
                    isFinished = true;
                    yield break;
                }
            }
            var move = creature.PlayAnimation(0, "roll_start", false, false);
            StartCoroutine(Warning(p, dir,durations));
            
            
            creature.FlipX(dir[0]);
            // Waiting for the length of "roll_start" delays the roll while the warnings are
            // already showing.
            yield return new WaitForSeconds(move.Animation.Duration);

            isRolling = true;
            creature.PlayAnimation(0, "roll", true, false);
            litchi.ActiveDamage(true);
            for (int i = 0; i < 2; i++)
            {
                creature.FlipX(dir[i]);
                // Each leg moves from the body's current position by dir times speed times
                // duration, which equals that leg's planned length.
                rush = creature.body2D.DOMove(transform.position + dir[i] * speed * durations[i],durations[i]);
                yield return new WaitForSeconds(durations[i]);
            }
            litchi.ActiveDamage(false);
            isFinished = true;
        }

        private IEnumerator Warning(Vector3[] startPos, Vector3[] direction, float[] durations)
        {
            for (int i = 0; i < durations.Length; i++)
            {
                // Spawns one warning per leg, with the second one appearing after the first leg's
                // time.
                Warning(startPos[i], direction[i], durations[i]);
                yield return new WaitForSeconds(durations[i]);
            }
        }

        private void Warning(Vector3 startPos, Vector3 direction, float duration)
        {

            // The length passed is duration times speed, the leg's planned distance, rotated from
            // Vector3.right to the leg's direction.
            GlobalFunction.GetAttackWarningL(startPos: startPos,Quaternion.FromToRotation(Vector3.right,direction),
                duration * speed, -1);
        }
    }
}
