/*
 * Gives a player-faction pet a looping spin attack. Spine events switch a damage object on and off
 * on all clients and push the lizard toward its target when a spin starts. The damage object is
 * hidden on Awake and Reset and rebound to this pet's ID and faction in Init. Both Init and
 * AttackEnd restart the cooldown, so a freshly initialised lizard waits a full cooldown before its
 * first attack.
 */
using Mirror;
using Spine;
using Spine.Unity;
using UnityEngine;

public class LizardPet : CreatureObject
{
    public GameObject damageEntity;
    public float attackCoolDown = 5;
    private float lastAttackTime;

    protected override void Awake()
    {
        base.Awake();
        damageEntity.SetActive(false);
        Faction = Faction.Player;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        // This local shadows the GameObject field; its own damage, force and crit rate are passed
        // back, so only ID, faction and the last argument change.
        DamageObject damageEntity = this.damageEntity.GetComponent<DamageObject>();
        if (damageEntity != null)
        {
            damageEntity.Init(ID, Faction, damageEntity.damage, damageEntity.force, damageEntity.critRate, 2);
        }

        lastAttackTime = Time.time;
    }

    public override void Reset()
    {
        base.Reset();
        damageEntity.gameObject.SetActive(false);
        
        // Only the server sends the RPC, while the local SetActive covers this instance directly.
        if (isServer)
            RpcDmgSetActive(false);
    }

    public override bool CanAttack()
    {
        return lastAttackTime + attackCoolDown < Time.time;
    }

    public override void AttackStart()
    {
        // The animation loops, so start_spin and end_spin can fire many times within one attack,
        // each time toggling damage.
        spine.state.SetAnimation(0, "attack", true).Event += delegate(TrackEntry t, Spine.Event e)
        {
            if (e.Data.Name == "start_spin")
            {
                RpcDmgSetActive(true);
                if (target != null)
                {
                    // Moves along the unit direction to the target, scaled by 3.
                    Move((target.position - transform.position).normalized * 3, 5);
                }
            }

            if (e.Data.Name == "end_spin")
            {
                RpcDmgSetActive(false);
            }
        };
    }
    
    public override void AttackEnd()
    {
        // The cooldown counts from the end of the attack, and damage is switched off even if the
        // spin was cut off mid-way.
        lastAttackTime = Time.time;
        RpcDmgSetActive(false);
        StopMove();
    }
    
    [ClientRpc]
    private void RpcDmgSetActive(bool active)
    {
        damageEntity.SetActive(active);
    }
}
