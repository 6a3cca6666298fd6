/*
 * A cactus that hides and appears through animation events. While it is hidden, its collider is
 * off and it uses the hidden idle. Its sound_shoot event turns it toward the target and fires the
 * emitter at a random rotation, with a particle shown on clients.
 */
using Mirror;
using UnityEngine;

public class LittleCactusObject : CreatureObject
{
    public bool IsHide { get; set; }

    public BulletSetAround emitter;
    private Collider2D bodyArea;

    protected override void Awake()
    {
        base.Awake();
        bodyArea = GetComponent<Collider2D>();
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        emitter.Init(ID, Faction);
        // The cactus starts hidden, and only the sound_appear event enables its collider.
        bodyArea.enabled = false;
        idleAnimation = "idle_hide";
        IsHide = true;
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "sound_shoot")
        {
            if (target == null)
            {
                // Without a target, the shoot event is ignored, including the particle RPC.
                return;
            }
            var dir = target.position - transform.position;
            FlipX(dir);
            // The emitter's rotation is randomised on each shot before Emit is called.
            emitter.rotationZ = Random.Range(0f, 360f);
            emitter.Emit(dir);
            RpcEmitParticle(emitter.transform.position);
        }

        if (e.Data.Name == "sound_appear")
        {
            bodyArea.enabled = true;
            idleAnimation = "idle";
            IsHide= false;
        }
        if (e.Data.Name == "sound_hide")
        {
            bodyArea.enabled = false;
            idleAnimation = "idle_hide";
            IsHide = true;
        }
    }

    [ClientRpc]
    void RpcEmitParticle(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }
}
