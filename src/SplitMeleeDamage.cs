/*
 * Implements melee that, when isEffect is set, turns each blocked Bullet into a laser from the
 * pool. The server spawns the laser, then the server and the clients each place it at the bullet
 * and face it along this hitbox with a quarter of the damage and half the force. The bullet is
 * then unspawned. In every other case the MeleeDamage rebound applies.
 */
using Mirror;
using UnityEngine;

/// <summary>
/// 有splitshield时，X键变为分裂盾
/// </summary>
public class SplitMeleeDamage : MeleeDamage
{
    public bool isEffect = false;
    public GameObject laserPrefab;
    public GameObject mutexParticle;

    protected override void DamageMutex(DamageObject dmg)
    {
        if (isEffect && dmg is Bullet)
        {
            var newObj = PoolManager.SharedInstance.GetEntity(laserPrefab);
            NetworkServer.Spawn(newObj);

            // The laser is spawned before the RPC so clients can resolve the GameObject reference.
            RpcDamageMutex(newObj, dmg.gameObject);

            DamageMutexFunction(newObj, dmg.gameObject);

            NetworkServer.UnSpawn(dmg.gameObject);
            dmg.gameObject.SetActive(false);
        }
        else
        {
            base.DamageMutex(dmg);
        }
    }

    [ClientRpc]
    private void RpcDamageMutex(GameObject newObj, GameObject oldObj)
    {
        // A host already ran the setup on its server side, so it returns here.
        if (NetworkServer.active)
        {
            return;
        }
        DamageMutexFunction(newObj, oldObj);
    }

    private void DamageMutexFunction(GameObject newObj, GameObject oldObj)
    {
        var nd = newObj.GetComponent<DamageObject>();
        var od = oldObj.GetComponent<DamageObject>();
        // A 40-damage hit gives a laser with 10 damage; crit and effects are copied unchanged.
        nd.Init(ID, Faction, damage / 4, force / 2, critRate, critMultiple, effectList);
        nd.transform.position = od.transform.position;
        nd.transform.rotation = this.transform.rotation;
        if (mutexParticle != null)
        {
            PoolManager.SharedInstance.GetEntity(mutexParticle).transform.position = nd.transform.position;
        }
    }
}
