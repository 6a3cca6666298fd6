/*
 * A bullet that leaves a pooled residue object where it ends, before finishing as usual. A residue
 * with a NetworkIdentity is spawned from the server; any other residue is created on clients
 * through an RPC. A damage component on the residue gets damageRatio of this bullet's damage.
 */
using Mirror;
using UnityEngine;

/// <summary>
/// 子弹结束时生成特定物体(留下弹药)
/// </summary>
public class BulletResidue : Bullet
{
    /// <summary>
    /// 生成物
    /// </summary>
    public GameObject residue;
    public float damageRatio = 0.5f;

    public override void EndDamage()
    {
        GameObject trash = PoolManager.SharedInstance.GetEntity(residue);
        trash.transform.position = transform.position;
        if (trash.GetComponent<NetworkIdentity>() != null)
        {
            NetworkServer.Spawn(trash);
        }
        else
        {
            RpcSpawnResidue();
        }

        DamageObject damageObject = trash.GetComponent<DamageObject>();
        if (damageObject != null)
        {
            damageObject.Init(ID, Faction, damage * damageRatio, 0f, 0f, 2f, effectList);
        }

        base.EndDamage(); // 调用基类EndDamage方法
    }

    [ClientRpc]
    void RpcSpawnResidue()
    {
        // The host already placed its copy in EndDamage, so it skips a second one.
        if(NetworkServer.active)
        {
            return;
        }
        GameObject trash = PoolManager.SharedInstance.GetEntity(residue);
        trash.transform.position = transform.position;
    }
}
