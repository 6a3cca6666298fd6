/*
 * On the "attack" animation event, fires a bullet at the current target after facing it, and tells
 * clients to play the emit particle.
 */
using UnityEngine;
using Mirror;
using Spine;

public class BlackCurrantObject : CreatureObject
{
    public BulletEmitter emitter;
    protected override void Awake()
    {
        base.Awake();
        emitter.Init(ID, Faction);
    }
    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "attack")
        {
            if (target == null) return;
            Vector3 dir = target.position - transform.position;
            FlipX(dir);
            // The int overload of Random.Range excludes its max, so the spread is -30 to 29
            // degrees around dir.
            emitter.Emit(Quaternion.Euler(0, 0, Random.Range(-30, 30)) * dir);
            RpcEmitParticle(emitter.transform.position);
        }
    }
    [ClientRpc]
    void RpcEmitParticle(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }
}
