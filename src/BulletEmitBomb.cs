/*
 * On explosion, the bomb gives its emitter its owner, faction and combat stats and fires it in a
 * random direction. It then tells clients to play the emitter particle at the emitter's position.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class BulletEmitBomb : BulletDropBomb
{
    public BulletEmitter emitter;

    protected override void Explosion()
    {
        emitter.Init(ID, Faction);
        emitter.damage = damage;
        emitter.force = force;
        emitter.isPenetration = isPenetration;
        emitter.critRate = critRate;
        emitter.critMultiple = critMultiple;
        emitter.effectList.AddRange(effectList);
        // A random angle from 0 to 360 rotates the right vector, so the burst pattern faces a
        // different way each time.
        emitter.Emit(Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right);

        RpcEmitParticle(emitter.transform.position);
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }
}
