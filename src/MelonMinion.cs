/*
 * On self-destruction, fires its bullet set and plays the particle both locally and on clients,
 * then runs the base removal.
 */
using Mirror;
using UnityEngine;

public class MelonMinion : SuicideCreatureObject
{
    public BulletEmitter bulletSet;

    public override void Init(int? id = null)
    {
        base.Init(id);
        // The emitter takes the ID and faction set by the base Init.
        bulletSet.Init(ID, Faction);
    }

    public override void DestroySelf()
    {
        bulletSet.Emit();
        bulletSet.EmitParticle(bulletSet.transform.position);
        RpcEmitParticle(bulletSet.transform.position);
        base.DestroySelf();
    }

    [ClientRpc]
    void RpcEmitParticle(Vector3 pos)
    {
        bulletSet.EmitParticle(pos);
    }
}
