/*
 * On explosion the server takes a pooled AOE object and places it at the bomb. It hands that
 * object the bomb's owner, faction, damage, force, crit values and effects, and damageRadius as
 * its size. The visual effect is spawned locally and again through a client RPC. That RPC returns
 * early where the server is active, so a host shows the effect once.
 */
using Mirror;
using UnityEngine;

public class BulletBombTimeOut : BulletDropBomb
{
    public AOECreater.ExplosionFXSize explosionFX;
    public float damageRadius = 2.5f;
    public GameObject fxPrefab;

    protected override void Explosion()
    {
        var explosionObject = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAOEExplosion);
        explosionObject.transform.position = transform.position;
        var aoe = explosionObject.GetComponent<AOEExplosion>();
        aoe.Init(ID, Faction, damage, force, critRate, critMultiple, effectList);
        aoe.Setup(damageRadius);
        aoe.transform.position = transform.position;

        RpcExplsion();
        ExplsionFunction();
    }

    [ClientRpc]
    private void RpcExplsion()
    {
        if (NetworkServer.active) return;
        ExplsionFunction();
    }

    private void ExplsionFunction()
    {
        string key = null;
        // explosionFX picks a pooled effect key by size. Any other value leaves key null and falls
        // back to fxPrefab. If fxPrefab is also unset, no effect appears.
        switch (explosionFX)
        {
            case AOECreater.ExplosionFXSize.S:
                key = GlobalConstant.KeyFXBombBoomS;
                break;
            case AOECreater.ExplosionFXSize.M:
                key = GlobalConstant.KeyFXBombBoomM;
                break;
            case AOECreater.ExplosionFXSize.L:
                key = GlobalConstant.KeyFXBombBoomL;
                break;
        }

        if (null != key)
        {
            PoolManager.SharedInstance.GetEntity(key).transform.position = transform.position;
        }
        else if (null != fxPrefab)
        {
            PoolManager.SharedInstance.GetEntity(fxPrefab).transform.position = transform.position;
        }
    }
}
