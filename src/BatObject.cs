using UnityEngine;
using Mirror;
using NorbeVex;

public class BatObject : CreatureObject
{
    private LaserLine fx;
    public void AimStart()
    {
        var logicManager = GameManager.GetManager<LogicManager>();
        // In hard mode the warning line is skipped; fx stays null, so Aim updates do nothing.
        if (logicManager.HardModeDegree > 0)
        {
            return;

        }
        RpcSpawnFX();
    }
    [ClientRpc]
    void RpcSpawnFX()
    {
        fx = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXAttackWarningS).GetComponent<LaserLine>();
        fx.transform.position = Center.position;
    }
    public void Aim(Quaternion rot, float distance)
    {
        RpcUpdateFX(rot, distance);
    }
    [ClientRpc]
    void RpcUpdateFX(Quaternion rot, float distance)
    {
        if (fx != null)
        {
            fx.transform.rotation = rot;
            fx.SetFixedDistance(distance);

        }
    }
    public void AimEnd()
    {
        // Only drops the reference, so later RpcUpdateFX calls are ignored.
        fx = null;
    }
}
