/*
 * A bullet with a random range that leaves a pooled net where it ends.
 */
using System;
using Mirror;
using UnityEngine;

public class SpiderBullet : Bullet
{
    public GameObject net;

    public override void Setup(float speed, float range, bool isPenetration = false)
    {
        //距離隨機
        float r = UnityEngine.Random.Range(range / 3, range);
        base.Setup(speed, r, isPenetration);
    }

    public override void EndDamage()
    {
        PoolManager.SharedInstance.GetEntity(net).transform.position = transform.position;
        RpcSpawnNet();

        base.EndDamage();
    }

    [ClientRpc]
    private void RpcSpawnNet()
    {
        PoolManager.SharedInstance.GetEntity(net).transform.position = transform.position;
    }
}
