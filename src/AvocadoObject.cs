/*
 * Gives a creature a directional damage emitter that fires on its "attack_pon" animation event,
 * and an area effect when it dies. Each server-side action is followed by a ClientRpc that plays
 * the matching visual on clients.
 */
using UnityEngine;
using Mirror;
using Spine;

public class AvocadoObject : CreatureObject
{
    public DamageEmitter emitter;
    public AOECreater aoe;
    protected override void Awake()
    {
        base.Awake();

        // The emitter is tagged with this creature's ID and Faction before any attack event can
        // fire.
        emitter.Init(ID, Faction);

    }
    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "attack_pon")
        {
            emitter.Emit(isFlipX ? Vector3.left : Vector3.right);
            RpcEmitParticle(emitter.transform.position);
        }
    }
    [ClientRpc]
    void RpcEmitParticle(Vector3 pos) {
        emitter.EmitParticle(pos);
    }
    protected override void AfterDead(bool isKilled)
    {
        base.AfterDead(isKilled);
        aoe.Init(ID, Faction);
        aoe.Create();
        RpcAoeCreateFX();
    }
    [ClientRpc]
    void RpcAoeCreateFX()
    {
        aoe.CreateFX();
    }
}
