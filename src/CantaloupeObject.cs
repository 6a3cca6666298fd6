/*
 * Creature that shoots at its target when its Spine animation raises an "attack" event, facing the
 * target first and then telling clients to play the emitter particle.
 */
using Mirror;
using UnityEngine;
using Spine;

public class CantaloupeObject : CreatureObject
{
    public BulletEmitter emitter;
    public override void Init(int? id = default)
    {
        base.Init(id);
        emitter.Init(ID, Faction);
    }
    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name.Equals("attack"))
        {
            // Without a target the attack event does nothing.
            if(target == null)
            {
                return;
            }
            var dir = target.position - transform.position;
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
