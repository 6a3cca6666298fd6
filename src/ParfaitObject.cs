/*
 * A creature that, on the Spine "attack" event, fires its damage emitter on the server and plays
 * the emitter's particle on clients at the emitter's position.
 */
using Mirror;
using UnityEngine;

public class ParfaitObject : CreatureObject
{

    public DamageEmitter emitter;

    public override void Init(int? id = null)
    {
        base.Init(id);
        // Each Init gives the emitter this creature's ID and faction.
        this.emitter.Init(this.ID, this.Faction);
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "attack")
        {
            this.emitter.Emit();
            this.RpcEmitParticle(this.emitter.transform.position);
        }
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        this.emitter.EmitParticle(pos);
    }

    protected override void Hurt(DamageInfo damageInfo)
    {
        base.Hurt(damageInfo);
    }

}
