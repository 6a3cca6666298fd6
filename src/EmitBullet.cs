using Mirror;
using UnityEngine;

/// <summary>
/// Bullet that fires its emitter every emitInterval seconds while flying (on the server), with
/// its own owner, crit and force and emitDamageRatio of its damage. The emitter turns rotateRate
/// degrees a second, so the shots spiral.
/// </summary>
public class EmitBullet : Bullet
{
    public BulletEmitter emitter;
    public float emitInterval = 0.2f;
    public float emitDamageRatio = 0.5f;
    public float rotateRate;

    private float emitTimer;

    protected override void OnEnable()
    {
        base.OnEnable();
        emitTimer = 0;
    }

    protected override void Update()
    {
        base.Update();
        if (emitter == null || !gameObject.activeInHierarchy)
        {
            return;
        }
        emitter.transform.Rotate(0f, 0f, rotateRate * Time.deltaTime);
        if (!NetworkServer.active)
        {
            return;
        }

        emitTimer += Time.deltaTime;
        if (emitTimer >= emitInterval)
        {
            emitTimer = 0;
            Emit();
        }
    }

    private void Emit()
    {
        emitter.Init(ID, Faction);
        emitter.damage = damage * emitDamageRatio;
        emitter.critRate = critRate;
        emitter.critMultiple = critMultiple;
        emitter.force = force;
        emitter.Emit();
        emitter.EmitParticle(emitter.transform.position);
        RpcEmitParticle(emitter.transform.position);
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        // The host has shown it already.
        if (NetworkServer.active)
        {
            return;
        }
        emitter.EmitParticle(pos);
    }
}
