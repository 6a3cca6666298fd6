/*
 * A player-faction pet that switches between a cooldown and a sustained attack. AttackStart turns
 * its damage GameObject on for clients and loops the attack animation. AttackEnd turns it off and
 * restarts the cooldown.
 */
using Mirror;
using UnityEngine;

public class ContinuedAttackFollowPet : CreatureObject
{
    public GameObject damageEntity;
    public float attackCoolDown = 5f;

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
        var boomerang = damageEntity.GetComponent<DamageObject>();
        if (boomerang != null)
        {
            // Reuses the object's own damage, force and crit values, only assigning this pet's ID
            // and faction.
            boomerang.Init(ID, Faction, boomerang.damage, boomerang.force, boomerang.critRate, 2, null);
        }
        // The cooldown starts at Init, so the first attack waits attackCoolDown seconds.
        lastAttackTime = Time.time;
    }

    public override void Reset()
    {
        base.Reset();
        damageEntity.SetActive(false);
        // The server sends the RPC so that clients also hide the damage object.
        if (isServer)
        {
            RpcDmgSetActive(false);
        }
    }

    public override bool CanAttack()
    {
        return lastAttackTime + attackCoolDown < Time.time;
    }

    public override void AttackStart()
    {
        RpcDmgSetActive(true);
        spine.state.SetAnimation(0, "attack", true);
    }

    public override void AttackEnd()
    {
        lastAttackTime = Time.time;
        RpcDmgSetActive(false);
    }

    [ClientRpc]
    void RpcDmgSetActive(bool active)
    {
        damageEntity.SetActive(active);
    }
}
