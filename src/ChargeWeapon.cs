/*
 * Keeps a single ChargeDamage entity attached to the weapon across shots instead of creating one
 * per attack. On the server, Setup takes a pooled instance, spawns it on the network and parents
 * it to the weapon, and RpcInitDmg does the same parenting and positioning on clients. Each attack
 * then restarts the charge on that entity with the weapon's interval and range. AttackEnd and
 * Reset end the charge on the server, and RpcChargeEnd ends it on pure clients.
 */
using Mirror;
using UnityEngine;

public class ChargeWeapon : RangedWeapon
{

    protected ChargeDamage chargeDamage;

    public override void Setup()
    {
        base.Setup();
        // A parentless damageEntity has not yet been swapped for a pooled, spawned instance; once
        // parented here, later Setup calls skip this block and keep the same instance.
        if (damageEntity.transform.parent == null)
        {
            damageEntity = PoolManager.SharedInstance.TakeOutEntity(damageEntity);
            NetworkServer.Spawn(damageEntity);
            damageEntity.transform.SetParent(transform);
        }

        if (damageEntity != null)
        {
            // Clients receive the entity by reference, so it must already be network-spawned,
            // which the block above ensures on first setup.
            RpcInitDmg(damageEntity);
            chargeDamage = damageEntity.GetComponent<ChargeDamage>();
            chargeDamage.Setup();
        }
    }

    public override void Reset()
    {
        base.Reset();
        if (chargeDamage != null)
        {
            if (NetworkServer.active)
            {
                RpcChargeEnd();
            }
            chargeDamage.End();
            chargeDamage.Reset();
        }
    }

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        // Passes false for needNew so the base call works with the entity held since Setup.
        SpawnDamageEntity(info,false);
        bulletRemains--;
    }

    [ClientRpc]
    private void RpcInitDmg(GameObject dmgEntity)
    {
        dmgEntity.transform.SetParent(transform);
        dmgEntity.transform.position = FirePosition;
        dmgEntity.transform.localRotation = Quaternion.identity;
        chargeDamage = dmgEntity.GetComponent<ChargeDamage>();
    }

    public override GameObject SpawnDamageEntity(AttackInfo info,bool needNew = true)
    {
        GameObject result = base.SpawnDamageEntity(info, needNew);
        // Runs after the base call, so the charge restarts on every attack with the current
        // AttackInterval and range.
        chargeDamage.Charge(owner, AttackInterval, range);
        return result;
    }

    protected override void InitDamage(GameObject obj,AttackInfo info)
    {
        base.InitDamage(obj,info);
        obj.transform.position = FirePosition;
        obj.transform.rotation = Quaternion.FromToRotation(Vector3.right, info.direction);
        chargeDamage = obj.GetComponent<ChargeDamage>();
    }
    public override void AttackEnd()
    {
        base.AttackEnd();
        RpcChargeEnd();
        if (chargeDamage != null)
        {
            chargeDamage.End();
        }

    }

    [ClientRpc]
    private void RpcChargeEnd()
    {
        // A host already called End locally in AttackEnd or Reset, so it returns here to avoid
        // ending the charge twice.
        if (NetworkServer.active)
        {
            return;
        }
        if (chargeDamage != null)
        {
            chargeDamage.End();
        }
    }

}
