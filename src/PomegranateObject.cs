/*
 * A creature whose damage collider is switched on every client through an RPC. The collider is
 * kept off from Init and during death effects, and on death the creature scatters a burst of
 * pooled, network-spawned seed bombs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PomegranateObject : CreatureObject
{
    public Collider2D DamageCollider;
    public GameObject seed;
    public override void Init(int? id = null)
    {
        base.Init(id);
        ActiveDamage(false);
    }

    public void ActiveDamage(bool value)
    {
        RpcActiveDamage(value);
    }

    [ClientRpc]
    private void RpcActiveDamage(bool value)
    {
        DamageCollider.gameObject.SetActive(value);
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        ActiveDamage(false);
        yield return StartCoroutine(base.ShowDeadFX(isKilled));
    }

    protected override void AfterDead(bool isKilled)
    {
        base.AfterDead(isKilled);
        // Integer Random.Range excludes the maximum, so 7 to 12 seeds spawn.
        int length = UnityEngine.Random.Range(7, 13);

        for (int i = 0; i < length; i++)
        {
            var go = PoolManager.SharedInstance.GetEntity(seed);
            // Each seed starts up to 0.7 units to either side and up to 0.8 above the body. It is
            // fired along the line from Center through that point, after a random delay of up to 2
            // seconds.
            var pos = new Vector3(UnityEngine.Random.Range(-0.7f, 0.7f), UnityEngine.Random.Range(0f, 0.8f), 0) + transform.position;
            go.transform.position = pos;
            var bomb = go.GetComponent<DropBomb>();
            bomb.delay = UnityEngine.Random.Range(0, 2f);
            bomb.Fire(pos - Center.position);

            NetworkServer.Spawn(go);
        }
    }
}
