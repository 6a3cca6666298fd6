/*
 * When this bullet ends, it fires an AOE using its own owner, faction, damage and crit stats. The
 * AOE effect plays on the server and on clients before the base cleanup runs.
 */
using Mirror;
/// <summary>
/// engineered_cannon 和 cup_gun 威力的子弹
/// </summary>
public class RotateEmitGunDamage : EmitBullet
{
    public AOECreater aoeCreater;

    public override void EndDamage()
    {
        aoeCreater.Init(ID, Faction, damage, force, critRate, critMultiple, effectList);
        aoeCreater.Create();
        aoeCreater.CreateFX();
        RpcAoeCreateFX();
        base.EndDamage();
    }

    [ClientRpc]
    private void RpcAoeCreateFX()
    {
        aoeCreater.CreateFX();
    }
}
