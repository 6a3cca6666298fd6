/*
 * Gives a player-faction pet a cooldown-gated attack. It places its DamageEmitter a short distance
 * toward the target, emits in that direction, and has clients play the particle effect at that
 * point. Init must run first so the emitter carries this pet's ID and faction.
 */
using Mirror;
using UnityEngine;

public class EmitFollowPet : CreatureObject
{
    public float attackCoolDown = 5;
    public float range = 0.5f;
    public DamageEmitter emitter;
    private float lastAttackTime;

    protected override void Awake()
    {
        base.Awake();
        Faction = Faction.Player;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        emitter.Init(ID, Faction);
    }

    public override bool CanAttack()
    {
        // Example: with attackCoolDown 5 and the last attack at 10, attacking is allowed once
        // Time.time exceeds 15.
        return lastAttackTime + attackCoolDown < Time.time;
    }

    public override void Attack()
    {
        if (target == null)
            return;
        
        // The cooldown restarts even when the target has no IPetAttackable and nothing is emitted.
        lastAttackTime = Time.time;
        IPetAttackable component = target.GetComponentInParent<IPetAttackable>();
        if (component == null) 
            return;
        
        Vector3 dir = component.Transform.position - transform.position;
        // Example: with range 0.5 and a target 4 units to the right, the emitter sits 0.5 units
        // right of the pet.
        emitter.transform.position = transform.position + dir.normalized * range;
        emitter.Emit((Vector2)dir);
        
        RpcEmitParticle(emitter.transform.position);
        PlayAnimation(1, "attack");
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }
}
