/*
 * Runs a thrown projectile that trails a follow target. Setup links its three damage parts to an
 * owner and faction, and it must run before Throw. Update keeps the projectile on the target while
 * idle. The Throwing coroutine flies out, fires a spinning bullet burst and flies back. IsThrowing
 * is the flag that passes control between Update and the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using Mirror;
public class BananaSlice : NetworkBehaviour
{
    public DamageObject touchDamage;
    public BulletEmitter bulletEmitter;
    public BananaSliceDamage suckDamage;
    Transform followTarget;
    Spine.Unity.SkeletonAnimation spine;
    Collider2D dmgCollider;
    float throwSpeed = 12;
    public bool IsThrowing { get; protected set; }
    public void Setup(int ownerID, Faction faction, Transform followTarget)
    {
        touchDamage.Init(ownerID, faction);
        bulletEmitter.Init(ownerID, faction);
        suckDamage.Init(ownerID, faction);
        this.followTarget = followTarget;
        IsThrowing = false;
        spine = GetComponent<Spine.Unity.SkeletonAnimation>();
        dmgCollider = touchDamage.GetComponent<Collider2D>();
    }

    public void Throw(Vector3 targetPos)
    {
        Vector3 dir = (targetPos - transform.position).normalized;
        // The end point is always 12 units from the start toward targetPos, however near or far
        // the target is.
        var endPos = transform.position + dir * 12;
        StartCoroutine(Throwing(endPos));
    }

    IEnumerator Throwing(Vector3 endPos)
    {
        IsThrowing = true;
        spine.AnimationState.SetAnimation(0, "run", true);
        while (Vector3.Distance(endPos, transform.position) > 0.1f)
        {
            Vector3 dir = (endPos - transform.position).normalized;
            // At throwSpeed 12 per second, the 12-unit outbound leg takes about one second.
            transform.Translate(dir * throwSpeed * Time.deltaTime);
            yield return null;
        }
        // Snaps exactly onto endPos, because the loop stops anywhere within 0.1 units.
        transform.position = endPos;
        spine.AnimationState.SetAnimation(0, "attack", true);

        int emitTime = 15;
        for (int i = 0; i < emitTime; i++)
        {
            bulletEmitter.Emit(null);
            RpcEmitParticle(bulletEmitter.transform.position);
            // Rotating 45 degrees after each shot makes the 15 shots, 0.15 seconds apart, sweep
            // almost two full turns over about 2.25 seconds.
            bulletEmitter.transform.Rotate(0, 0, 45);
            yield return new WaitForSeconds(0.15f);
        }
        spine.AnimationState.SetAnimation(0, "run", true);
        // followTarget is read again each frame, so the return leg chases a moving target.
        while (Vector3.Distance(followTarget.position, transform.position) > 0.1f)
        {
            Vector3 dir = (followTarget.position - transform.position).normalized;
            transform.Translate(dir * throwSpeed * Time.deltaTime);
            yield return null;
        }

        IsThrowing = false;
        spine.AnimationState.SetAnimation(0, "idle", true);
    }
    [ClientRpc]
    void RpcEmitParticle(Vector3 pos)
    {
        bulletEmitter.EmitParticle(pos);
    }
    public void SetDamage(bool isEnable)
    {
        dmgCollider.enabled = isEnable;
    }

    void Update()
    {
        if (IsThrowing)
        {
            return;
        }
        if (followTarget != null)
        {
            transform.position = followTarget.position;
        }
    }

}
