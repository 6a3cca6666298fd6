/*
 * Runs the ball-form attack. The creature stops its behaviour and shows warning lines on clients.
 * It then plays an attack animation whose bulletOut event fires evenly spaced bullets. After
 * waiting out their flight, it plays a return animation, calls back and resumes behaviour. Its
 * turn-end show is only a one-frame wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class DrameLinBallObject : DrameLinMinonObject
{
    public GameObject bulletPrefab;

    public override void Init(int? id = null)
    {
        base.Init(id);
        idleAnimation = "ballStyleIdle";
        moveAnimation = "ballStyleRun";
    }

    protected override IEnumerator TurnEndShow()
    {
        yield return 0;
    }

    public void BallAttack(float warningDuration, int count, float range, float duration, float rotateRate, Action callback)
    {
        StartCoroutine(BallAttackCoroutine(warningDuration, count, range, duration, rotateRate, callback));
    }

    IEnumerator BallAttackCoroutine(float warningDuration, int count, float range, float duration, float rotateRate, Action callback)
    {
        // Behaviour is switched off for the whole attack and is re-enabled only at the end of the
        // coroutine.
        behavior.enabled = false;
        Idle();
        PlayAnimation(0, "ballStyleAttackReady", true, false);
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < count; i++)
        {
            // There is one warning line per bullet, at the same angles the bullets use. A count of
            // 4 gives lines at 0, 90, 180 and 270 degrees.
            RpcWarning(Quaternion.Euler(0, 0, 360f / count * i), range);
        }
        yield return new WaitForSeconds(warningDuration);
        Spine.TrackEntry trackEntry = PlayAnimation(0, "ballStyleAttack", false, false);
        bool hadFired = false;
        // Bullets spawn on the animation's bulletOut event rather than at a fixed time. The
        // coroutine polls hadFired each frame until that event has run.
        trackEntry.Event += (x, y) =>
        {
            if (y.Data.Name == "bulletOut")
            {
                for (int i = 0; i < count; ++i)
                {
                    GameObject AoEInstance = PoolManager.SharedInstance.GetTempEntity(bulletPrefab, 1);
                    var bullet = AoEInstance.GetComponent<DrameLinBallBullet>();
                    // Each bullet starts its own coroutine from the creature's current center with
                    // this slot's angle.
                    bullet.Fire(Center.position, Quaternion.Euler(0, 0, 360f / count * i), duration, range, rotateRate);
                    bullet.GetComponentInChildren<DamageObject>().Init(ID, Faction);
                    NetworkServer.Spawn(AoEInstance);
                }
                hadFired = true;
            }
        };
        spine.state.AddAnimation(0, "ballStyleAfterAttackIdle", true, 0);
        while (!hadFired)
        {
            yield return 0;
        }
        // Waits for the bullets' full flight duration, counted from the moment they were fired,
        // before the return animation.
        yield return new WaitForSeconds(duration);
        trackEntry = PlayAnimation(0, "ballStyleAttackBack", false, false);
        yield return new WaitForSeconds(trackEntry.Animation.Duration);
        // The callback runs before Idle and before behaviour is re-enabled.
        callback();
        Idle();
        behavior.enabled = true;
    }

    [ClientRpc]
    void RpcWarning(Quaternion rotation, float range)
    {
        var warningInstance = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXAttackWarningLine);
        warningInstance.transform.position = Center.position;
        warningInstance.transform.rotation = rotation;
        warningInstance.GetComponent<LaserLine>().SetFixedDistance(range);
    }
}
