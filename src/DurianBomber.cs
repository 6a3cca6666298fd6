/*
 * A creature that can enter by a falling spawn. During the fall, behaviour and both colliders stay
 * off until the born animation has played. After death it fires its bullet set and has clients
 * play the emit particle at the emitter's position.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using Spine;
using Spine.Unity;
using UnityEngine;

public class DurianBomber : CreatureObject
{
    public BulletEmitter bulletSet;

    public Collider2D bodyCollider;
    public Collider2D damageCollider;

    protected override void Awake()
    {
        base.Awake();
        // The emitter gets this creature's ID and faction once in Awake, not on each Init.
        bulletSet.Init(ID, Faction);
    }

    public override void Init(int? id = null)
    {
        base.Init(id);

        // Colliders are re-enabled on Init in case the previous life ended with them off.
        bodyCollider.enabled = true;
        damageCollider.enabled = true;
    }

    public void FallSpawn()
    {
        StartCoroutine(Fall());
    }

    IEnumerator Fall()
    {
        behavior.enabled = false;
        bodyCollider.enabled = false;
        damageCollider.enabled = false;
        var trackEntry = PlayAnimation(0, "born", false, false);
        yield return new WaitForSeconds(trackEntry.Animation.Duration);
        behavior.enabled = true;
        bodyCollider.enabled = true;
        damageCollider.enabled = true;
    }

    public override void Dead(bool isKilled = false)
    {
        base.Dead(isKilled);
        // The damage collider turns off on death, so the dead body no longer deals damage through
        // it.
        damageCollider.enabled = false;
    }

    protected override void AfterDead(bool isKilled)
    {
        base.AfterDead(isKilled);
        // Bullets fire in AfterDead, once death handling in the base has run.
        bulletSet.Emit();
        RpcEmitParticle(bulletSet.transform.position);
    }

    [ClientRpc]
    void RpcEmitParticle(Vector3 pos)
    {
        bulletSet.EmitParticle(pos);
    }
}
