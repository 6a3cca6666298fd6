/*
 * A ranged creature whose "attack" event turns it toward the target and fires its emitter there,
 * with particles shown on clients.
 */
using DG.Tweening;
using UnityEngine;
using Spine;
using Mirror;

public class StrawberryObject : CreatureObject
{
    public BulletEmitter emitter;

    public override void Init(int? id = null)
    {
        base.Init(id);
        emitter.Init(ID, Faction);
        // Init gives the emitter this creature's ID and faction, plus a slow-down weapon buff
        // built with 5 and 3.
        var slow = new WeaponBuffSlowDown(5, 3);
        emitter.buffList.Add(slow);
    }

    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "attack")
        {
            if (target == null) return;
            // dir is not normalized and is passed as-is to both FlipX and Emit.
            Vector3 dir = (target.position - transform.position);
            FlipX(dir);
            emitter.Emit(dir);
            RpcEmitParticle(emitter.transform.position);
        }
    }

    [ClientRpc]
    void RpcEmitParticle(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }
}
