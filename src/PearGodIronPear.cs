/*
 * A pooled pear that a single hit from the Monster faction arms. Once armed it raises OnActive and
 * swaps to the active look on clients, then two seconds later spawns a pooled damage entity and
 * removes itself.
 */
using DG.Tweening;
using Mirror;
using System;
using System.Collections;
using UnityEngine;

public class PearGodIronPear : NetworkBehaviour, IDamageable
{
    public GameObject activePear;
    public GameObject damageEntity;
    public event Action OnActive;

    private bool hadActive = false;
    
    private void OnEnable()
    {
        hadActive = false;
        activePear.SetActive(false);
        GetComponent<Renderer>().enabled = true;
        // Subscribers from an earlier use are dropped so a reused pear starts clean.
        OnActive = null;
    }

    public void OnDamage(DamageInfo damageInfo)
    {
        // Later hits are ignored once the pear is armed, and other factions never arm it.
        if (hadActive) return;
        if (damageInfo.faction == Faction.Monster)
            StartCoroutine(ActiveCoroutine());
    }

    public IEnumerator ActiveCoroutine()
    {
        hadActive = true;

        if (OnActive != null)
            OnActive();

        RpcActive();
        yield return new WaitForSeconds(2f);
        
        var damage = PoolManager.SharedInstance.GetEntity(damageEntity);
        damage.transform.position = transform.position;
        damage.GetComponent<DamageObject>().Init(0, Faction.Monster);
        NetworkServer.Spawn(damage);

        gameObject.SetActive(false);
        NetworkServer.UnSpawn(gameObject);
    }

    [ClientRpc]
    private void RpcActive()
    {
        activePear.SetActive(true);
        GetComponent<Renderer>().enabled = false;
    }
}
