/*
 * Spawns a creature that plays its "born" animation with its AI disabled. It can also blow itself
 * up: the emitter fires bullets for its faction, clients show the particle, and then the creature
 * tries to die.
 */
using System.Collections;
using Mirror;
using Spine;
using UnityEngine;

public class SeedboyObject : CreatureObject
{
    public BulletEmitter bulletEmitter;

    public void FallSpawn()
    {
        StartCoroutine(Fall());
    }

    IEnumerator Fall()
    {
        behavior.enabled = false;
        var trackEntry = PlayAnimation(0, "born", false);
        yield return new WaitForSeconds(trackEntry.Animation.Duration);
        behavior.enabled = true;
    }

    public void SelfBoom()
    {
        bulletEmitter.Init(ID, Faction);
        bulletEmitter.Emit();
        RpcEmitParticle(bulletEmitter.transform.position);

        TryDead(false);
    }

    [ClientRpc]
    void RpcEmitParticle(Vector3 pos)
    {
        bulletEmitter.EmitParticle(pos);
    }
}
